/*
 * Serializable sample of user activity: idle time and the foreground process name.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    [Serializable]
    public class UserActivityInfo
    {
        public TimeSpan UserIdleTime { get; set; }
        public string ForegroundProcessName { get; set; }
    }
}
