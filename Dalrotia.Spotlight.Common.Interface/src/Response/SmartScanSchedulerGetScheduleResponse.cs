/*
 * Response reporting whether a schedule is enabled, its TaskSchedule, and the next run as a
 * DateTime.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Scheduler;

    [Serializable]
    public class SmartScanSchedulerGetScheduleResponse : DefaultResponse
    {
        public bool Enabled { get; set; }
        public TaskSchedule Schedule { get; set; }
        public DateTime NextRun { get; set; }
    }
}
