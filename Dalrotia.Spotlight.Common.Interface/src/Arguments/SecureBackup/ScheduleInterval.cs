/*
 * Serializable backup intervals: None at 0, then Daily, Weekly and Monthly at 1 to 3.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public enum ScheduleInterval: int
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }
}
