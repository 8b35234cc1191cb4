/*
 * Exposes the predefined scheduled scans as an enumerable.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    public interface IPredefinedScheduledScans
    {
        IEnumerable<PredefinedScheduledScan> Scans { get; }
    }
}
