/*
 * Asks to snooze real-time protection for the given Duration.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class SnoozeRealTimeProtectionRequestArgs : DefaultArgs
    {
        public TimeSpan Duration { get; set; }
    }
}
