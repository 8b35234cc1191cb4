/*
 * Contract for a collector that returns the event reports it gathers in a single call.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal interface ICrashCollector
    {
        IReadOnlyCollection<IEventReport> Collect();
    }
}
