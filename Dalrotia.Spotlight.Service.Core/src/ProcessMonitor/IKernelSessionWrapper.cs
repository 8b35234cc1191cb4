/*
 * Declares a startable and stoppable session raising process start and stop events with wrapped
 * trace data, plus SessionStopped.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    public interface IKernelSessionWrapper
    {
        event Action<ProcessTraceDataWrapper> ProcessStarted;

        event Action<ProcessTraceDataWrapper> ProcessStopped;

        event Action SessionStopped;

        void Start();

        void Stop();
    }
}
