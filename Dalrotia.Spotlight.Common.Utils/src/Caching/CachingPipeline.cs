using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    /// <summary>
    /// One cache layer with its expiration policy; ChainedCachingPipeline nests one of these per
    /// cache. Without a policy values never expire.
    /// </summary>
    public class CachingPipeline<T> : ICachingPipeline<T>
    {
        private readonly ICache _cache;
        private readonly ICacheSemaphoreStorage _cacheSemaphoreStorage;
        private readonly IClock _clock;
        private readonly ICacheExpirationPolicy<T> _expirationPolicy;

        public CachingPipeline(ICache cache, ICacheSemaphoreStorage cacheSemaphoreStorage, IClock clock, ICacheExpirationPolicy<T> expirationPolicy = null)
        {
            _cache = cache;
            _cacheSemaphoreStorage = cacheSemaphoreStorage;
            _clock = clock;
            _expirationPolicy = expirationPolicy ?? NeverExpirePolicy<T>.Instance;
        }

        public Maybe<T> CreateAndAdd(ICacheKey key, ValueFactory<T> valueFactory)
            => GetLock(key).WithLock(() => Store(key, valueFactory(GetStale(key))));

        public Task<Maybe<T>> CreateAndAddAsync(ICacheKey key, AsyncValueFactory<T> valueFactory)
            => GetLock(key).WithLockAsync(async () => Store(key, await valueFactory(GetStale(key))));

        public Maybe<T> GetNonUpdating(ICacheKey key, ValueFactory<T> valueFactory)
            => GetFresh(key).ValueOrMaybe(() => valueFactory(GetStale(key)));

        /// <summary>
        /// The fresh value is looked for again under the lock, so a caller that waited reuses what
        /// the caller before it stored.
        /// </summary>
        public Maybe<T> GetOrUpdate(ICacheKey key, ValueFactory<T> valueFactory)
        {
            var fresh = GetFresh(key);
            if (fresh.HasValue())
            {
                return fresh;
            }

            return GetLock(key).WithLock(
                () => GetFresh(key).ValueOrMaybe(() => Store(key, valueFactory(GetStale(key)))));
        }

        public async Task<Maybe<T>> GetOrUpdateAsync(ICacheKey key, AsyncValueFactory<T> valueFactory)
        {
            var fresh = GetFresh(key);
            if (fresh.HasValue())
            {
                return fresh;
            }

            return await GetLock(key).WithLockAsync(async () =>
            {
                var freshAfterWait = GetFresh(key);
                return freshAfterWait.HasValue()
                    ? freshAfterWait
                    : Store(key, await valueFactory(GetStale(key)));
            });
        }

        private Maybe<T> GetFresh(ICacheKey key) => _cache.Get<T>(key.ToString());

        /// <summary>
        /// The stored value, expired or not, while it is within the policy's stale limit.
        /// </summary>
        private Maybe<T> GetStale(ICacheKey key)
        {
            var now = _clock.UtcNow;
            var staleTimeout = _expirationPolicy.GetStaleExpirationTimeout();
            return _cache.GetRawValue<T>(key.ToString())
                         .Where(cacheObject => staleTimeout.Match(timeout => cacheObject.IsValidAt(now, timeout), () => true))
                         .Select(cacheObject => cacheObject.Value);
        }

        /// <summary>
        /// None leaves the cache as it is.
        /// </summary>
        private Maybe<T> Store(ICacheKey key, Maybe<T> value)
        {
            value.MatchSome(val =>
            {
                var timeout = _expirationPolicy.GetExpirationTimeout(val);
                _cache.Put(key.ToString(), val, timeout.HasValue() ? timeout.ValueOrDefault() : (TimeSpan?)null);
            });
            return value;
        }

        private SemaphoreSlim GetLock(ICacheKey key) => _cacheSemaphoreStorage.GetFor(key.ToString(), _cache.GetType());
    }
}
