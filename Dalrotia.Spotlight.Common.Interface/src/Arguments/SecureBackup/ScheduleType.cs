/*
 * Serializable; Manual is 0 and Scheduled is 2, with no member at 1.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup
{
    [Serializable]
    public enum ScheduleType: int
    {
        Manual = 0,
        Scheduled = 2
    }
}
