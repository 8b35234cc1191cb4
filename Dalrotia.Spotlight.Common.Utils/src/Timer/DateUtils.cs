using System;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    /// <summary>
    /// A utility class for accessing DateTime-related methods and extensions.
    /// </summary>
    public static class DateUtils
    {
        public static readonly DateTime UnixEpochDateTimeUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Creates a UTC DateTime from the UNIX time in seconds.
        /// </summary>
        /// <param name="unixTime">the UNIX time.</param>
        public static DateTime FromUnixTimeSeconds(long unixTime)
        {
            // Negative input gives dates before 1970. Values outside DateTime's range make
            // AddSeconds throw.
            return UnixEpochDateTimeUtc.AddSeconds(unixTime);
        }

        /// <summary>
        /// Converts a UTC DateTime to the seconds component of the UNIX time.
        /// </summary>
        /// <param name="datetimeUtc">The UTC DateTime</param>
        public static long ToUnixTimeSeconds(this DateTime datetimeUtc)
        {
            // Convert.ToInt64 rounds the fractional seconds to the nearest value instead of
            // truncating. A non-UTC input is not converted first.
            return Convert.ToInt64(datetimeUtc.Subtract(UnixEpochDateTimeUtc).TotalSeconds);
        }

        /// <summary>
        /// Converts a UTC DateTime to the milliseconds component of the UNIX time.
        /// </summary>
        /// <param name="dateTimeUtc">The UTC DateTime</param>
        public static long ToUnixTimeMilliseconds(this DateTime dateTimeUtc)
        {
            return Convert.ToInt64(dateTimeUtc.Subtract(UnixEpochDateTimeUtc).TotalMilliseconds);
        }

        /// <summary>
        /// When a equals b, a is returned.
        /// </summary>
        public static DateTime Max(DateTime a, DateTime b)
        {
            return a >= b ? a : b;
        }
    }
}
