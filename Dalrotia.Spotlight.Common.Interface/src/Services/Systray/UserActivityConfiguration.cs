/*
 * Serializable configuration holding one interval value for user activity updates.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    [Serializable]
    public class UserActivityConfiguration
    {
        public TimeSpan UpdateInterval { get; set; }
    }
}
