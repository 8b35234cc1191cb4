/*
 * Turns the smart scan schedule on or off and supplies the TaskSchedule to apply.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class SmartScanSchedulerSetScheduleArgs : DefaultArgs
    {
        public bool Enabled { get; set; }

        public TaskSchedule Schedule { get; set; }
    }
}
