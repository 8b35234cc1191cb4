/*
 * Describes one predefined scheduled scan: its scan profile, the schedule to apply, and the
 * scheduler task name it matches.
 */
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    public class PredefinedScheduledScan
    {
        public AvScanProfile Profile { get; set; }
        public TaskSchedule Schedule { get; set; }
        public string TaskName { get; set; }
    }
}
