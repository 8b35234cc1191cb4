/*
 * Schedule for a backup: its schedule type, repeat interval and the DateTime of the next planned
 * run.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public class ScheduleInfo
    {
        public ScheduleType ScheduleType { get; set; }
        public ScheduleInterval ScheduleInterval { get; set; }
        public DateTime NextRunTime { get; set; }
    }
}
