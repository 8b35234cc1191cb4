/*
 * Holds weekdays as one bit each, Monday 1 through Sunday 64, so Saturday | Sunday is 96 and all
 * seven days are 127. JSON goes through TaskWeekDaysJsonConverter.
 */
using Newtonsoft.Json;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    [JsonConverter(typeof(TaskWeekDaysJsonConverter))]
    [Flags]
    public enum TaskWeekDays
    {
        None = 0,
        
        Monday    = 1 << 0,
        Tuesday   = 1 << 1,
        Wednesday = 1 << 2,
        Thursday  = 1 << 3,
        Friday    = 1 << 4,
        Saturday  = 1 << 5,
        Sunday    = 1 << 6
    }
}
