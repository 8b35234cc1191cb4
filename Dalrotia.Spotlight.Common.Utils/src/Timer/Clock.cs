/*
 * Exposes the system's current local time, UTC time and UTC DateTimeOffset through IClock.
 */
using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    [ExportEx(typeof(IClock))]
    public class Clock : IClock
    {
        public DateTime Now => DateTime.Now;
        public DateTime UtcNow => DateTime.UtcNow;
        public DateTimeOffset OffsetUtcNow => DateTimeOffset.UtcNow;
    }
}
