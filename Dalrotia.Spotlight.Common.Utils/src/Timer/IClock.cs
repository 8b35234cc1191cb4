using System;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public interface IClock
    {
        DateTime UtcNow { get; }

        /// <summary>
        /// Now is local time and shifts with time-zone and daylight-saving changes, while UtcNow
        /// does not.
        /// </summary>
        DateTime Now { get; }

        DateTimeOffset OffsetUtcNow { get; } //OffsetUtcNow when DateTimeOffset is needed in conjunction with UTC time
    }
}
