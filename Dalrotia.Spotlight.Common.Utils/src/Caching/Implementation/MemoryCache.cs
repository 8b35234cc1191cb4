using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging.Sensitive;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Caching.Implementation
{
    /// <summary>
    /// Cache layer in process memory; one shared instance, so every pipeline of the process sees
    /// the same entries.
    /// </summary>
    [ExportEx]
    public class MemoryCache : ICache
    {
        private readonly ConcurrentDictionary<string, CacheObject> _entries = new ConcurrentDictionary<string, CacheObject>();
        private readonly IClock _clock;
        private readonly IDelicateLogger _logger;

        public MemoryCache(IClock clock, IDelicateLoggerFactory loggerFactory)
        {
            _clock = clock;
            _logger = loggerFactory.CreateLogger<MemoryCache>();
        }

        public Maybe<T> Get<T>(string key)
        {
            var result = GetEntry<T>(key)
                .Where(cacheObject => cacheObject.IsValidAt(_clock.UtcNow))
                .Select(cacheObject => cacheObject.Value);

            result.Match(val => _logger.LogCacheHit(key, val), () => _logger.LogCacheMiss(key));
            return result;
        }

        public Maybe<CacheObject<T>> GetRawValue<T>(string key)
        {
            var result = GetEntry<T>(key);

            result.Match(val => _logger.LogCacheHit(key, val.Value, val.IsValidAt(_clock.UtcNow) == false), () => _logger.LogCacheMiss(key));
            return result;
        }

        public void Put<T>(string key, T value, TimeSpan? expirationTimeout = null)
        {
            _logger.LogCachePut(key, value);
            _entries[key] = new CacheObject<T>(value, _clock.UtcNow, expirationTimeout);
        }

        public void Clear(string key)
        {
            _logger.Information("Cache key CLEAR: {key}", key);
            _entries.TryRemove(key, out _);
        }

        public void ClearMany(Expression<Func<string, bool>> keyPredicate)
        {
            var predicate = keyPredicate.Compile();
            var keysToDelete = _entries.Keys.Where(predicate).ToList();

            _logger.Information("Multiple Cache keys CLEAR: {keys}", string.Join("; ", keysToDelete));
            keysToDelete.ForEach(key => _entries.TryRemove(key, out _));
        }

        public void ClearAll()
        {
            _logger.Information("Clearing all keys");
            _entries.Clear();
        }

        /// <summary>
        /// An entry stored under the key with another value type reads as missing.
        /// </summary>
        private Maybe<CacheObject<T>> GetEntry<T>(string key)
            => _entries.TryGetValue(key, out var entry) ? entry as CacheObject<T> : Maybe<CacheObject<T>>.None;
    }
}
