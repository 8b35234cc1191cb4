/*
 * Stores cache entries as JSON strings in a persistent storage, wrapping each value in a
 * CacheObject that records its write time and optional timeout. Reads deserialize the string and
 * check the entry against the injected clock. Get drops expired entries, while GetRawValue returns
 * them. Every read logs a hit or a miss, and the clear operations log and then delegate directly
 * to storage.
 */
using System;
using System.Linq.Expressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    /// <summary>
    /// The DryIocAttributes export attribute lets the container supply this ICache implementation.
    /// </summary>
    [ExportEx]
    public class PersistentCache : ICache
    {
        public PersistentCache(
            IPersistentStorage persistentStorage,
            IJsonConverter jsonConverter,
            IClock clock,
            IDelicateLoggerFactory loggerFactory)
        {
            _persistentStorage = persistentStorage;
            _jsonConverter = jsonConverter;
            _clock = clock;
            // One logger is created per instance and is shared by every read, write and clear.
            _logger = loggerFactory.CreateLogger<PersistentCache>();
        }

        /// <summary>
        /// Storage miss, failed deserialization and expiry all collapse into the same None result,
        /// so callers cannot tell them apart.
        /// </summary>
        public Maybe<T> Get<T>(string key)
        {
            // Entries that cannot be deserialized or have expired at the current clock time read
            // as misses.
            var result = _persistentStorage.Get(key)
                .Select(ExtractValue<T>)
                .Where(cacheObj => cacheObj.IsValidAt(_clock.UtcNow, customExpirationTimeout: null))
                .Select(cacheObj => cacheObj.Value);

            // The last argument is false because only entries that passed the validity filter
            // reach the hit branch; GetRawValue computes the same flag from expiry.
            result.Match(val => _logger.LogCacheHit(key, val, false), () => _logger.LogCacheMiss(key));
            return result;
        }

        /// <summary>
        /// Returns the entry even if expired; the log notes whether it is stale.
        /// </summary>
        public Maybe<CacheObject<T>> GetRawValue<T>(string key)
        {
            // There is no validity filter here, so the caller gets the write time and timeout and
            // must judge staleness itself.
            var result = _persistentStorage.Get(key)
                .Select(ExtractValue<T>);

            result.Match(
                val => _logger.LogCacheHit(key, val.Value, val.IsValidAt(_clock.UtcNow, customExpirationTimeout: null) == false),
                () => _logger.LogCacheMiss(key));
            return result;
        }

        private Maybe<CacheObject<T>> ExtractValue<T>(string serializedValue)
        {
            try
            {
                // Deserialization errors are logged and read as a miss instead of being thrown to
                // the caller.
                return _jsonConverter.Deserialize<CacheObject<T>>(serializedValue);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to deserialize cached value");
            }

            // Reached only when deserialization threw.
            return Maybe<CacheObject<T>>.None;
        }

        /// <summary>
        /// A null expirationTimeout is passed unchanged into the CacheObject.
        /// </summary>
        public void Put<T>(string key, T value, TimeSpan? expirationTimeout = null)
        {
            _logger.LogCachePut(key, value);
            // The write time is stored with the value so later reads can decide expiry against the
            // same clock.
            PutCacheObject(key, new CacheObject<T>(value, _clock.UtcNow, expirationTimeout));
        }

        public void Clear(string key)
        {
            _logger.Information("Cache key CLEAR: {key}", key);
            _persistentStorage.Clear(key);
        }

        public void ClearMany(Expression<Func<string, bool>> keyPredicate)
        {
            // The null-conditional call keeps a null predicate from failing in the log line, but
            // the predicate still goes to storage as given.
            _logger.Information("Multiple Cache keys CLEAR: {predicate}", keyPredicate?.ToString());
            _persistentStorage.ClearMany(keyPredicate);
        }

        public void ClearAll()
        {
            _logger.Information("Clearing all keys");
            _persistentStorage.ClearAll();
        }

        /// <summary>
        /// This takes the non-generic CacheObject, so the generic wrapper built in Put is passed in
        /// directly.
        /// </summary>
        private void PutCacheObject(string key, CacheObject cacheObject)
        {
            _persistentStorage.Put(key, _jsonConverter.SerializeObject(cacheObject));
        }

        private readonly IPersistentStorage _persistentStorage;
        private readonly IJsonConverter _jsonConverter;
        private readonly IClock _clock;
        private readonly IDelicateLogger _logger;
    }
}
