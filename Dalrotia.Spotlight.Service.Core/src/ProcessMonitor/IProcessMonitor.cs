/*
 * Declares process creation and exit events carrying the TraceEvent library's kernel
 * ProcessTraceData.
 */
using System;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    public interface IProcessMonitor
    {
        event EventHandler<ProcessTraceData> ProcessCreationEvent;

        event EventHandler<ProcessTraceData> ProcessExitEvent;
    }
}
