/*
 * Logger extensions that record cache PUT, HIT or EXPIRED at Information level and MISS at Debug.
 * Each entry carries the key, and for PUT and hits also the value's ToString text.
 */
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;

namespace Dalrotia.Spotlight.Common.Utils.Caching.Implementation
{
    public static class DelicateLoggerExtensions
    {
        public static void LogCachePut<T>(this IDelicateLogger logger, string key, T value)
            => logger.Information("Cache key PUT: '{Key}': {Value}", key, value?.ToString());

        /// <summary>
        /// isExpired only switches the label from HIT to EXPIRED.
        /// </summary>
        public static void LogCacheHit<T>(this IDelicateLogger logger, string key, T value, bool isExpired = false)
            => logger.Information("Cache key {HitType}: '{Key}': {Value}", isExpired ? "EXPIRED" : "HIT", key, value?.ToString());

        public static void LogCacheMiss(this IDelicateLogger logger, string key)
            => logger.Debug("Cache key MISS: {Key}", key);
    }
}
