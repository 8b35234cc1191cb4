/*
 * Flag set of time components. ExceptHours is 2|4|8 = 14 and All is 15, so parts are tested with
 * bitwise AND.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [Flags]
    public enum TimePart
    {
        None = 0,
        Hours = 1 << 0,
        Minutes = 1 << 1,
        Seconds = 1 << 2,
        Milliseconds = 1 << 3,
        ExceptHours = Minutes | Seconds | Milliseconds,
        All = Hours | Minutes | Seconds | Milliseconds,
    }

}
