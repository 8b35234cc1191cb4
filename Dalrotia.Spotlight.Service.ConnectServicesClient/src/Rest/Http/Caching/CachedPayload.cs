/*
 * Defines the cached form of an HTTP response body, with an optional expiry, and a factory that
 * builds caching pipelines and invalidators for it. Every pipeline chains the memory cache ahead
 * of the persistent cache and shares one semaphore storage and clock. A pipeline can optionally be
 * given an expiration policy. The invalidator lists the same two caches in the reverse order.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Caching;
using Dalrotia.Spotlight.Service.Core.Caching.Database;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching
{
    public class CachedPayload
    {
        public string Value { get; set; }
        public TimeSpan? ExpiresIn { get; set; }

        public override string ToString()
        {
            return $"Value: '{Value}', ExpiresIn: '{ExpiresIn}'";
        }
    }

    [ExportEx(typeof(ICachedPayloadPipelineFactory))]
    internal class CachedPayloadPipelineFactory : ICachedPayloadPipelineFactory
    {
        private readonly ICacheSemaphoreStorage _semaphoreStorage;
        private readonly IClock _clock;
        private readonly MemoryCache _memoryCache;
        private readonly PersistentCache _persistentCache;
        private readonly IDependentKeyInvalidationStrategy _dependentKeyInvalidationStrategy;

        public CachedPayloadPipelineFactory(ICacheSemaphoreStorage semaphoreStorage,
                                            IClock clock,
                                            MemoryCache memoryCache,
                                            PersistentCache persistentCache,
                                            IDependentKeyInvalidationStrategy dependentKeyInvalidationStrategy)
        {
            _semaphoreStorage = semaphoreStorage;
            _clock = clock;
            _memoryCache = memoryCache;
            _persistentCache = persistentCache;
            _dependentKeyInvalidationStrategy = dependentKeyInvalidationStrategy;
        }

        [ExportEx]
        public ICachingPipeline<CachedPayload> Create()
        {
            // The caches are passed in memory-then-persistent order. The overload below differs
            // only in passing an expiration policy.
            return new ChainedCachingPipeline<CachedPayload>(_semaphoreStorage, new ICache[] { _memoryCache, _persistentCache }, _clock);
        }

        public ICachingPipeline<CachedPayload> Create(ICacheExpirationPolicy<CachedPayload> expirationPolicy)
        {
            return new ChainedCachingPipeline<CachedPayload>(_semaphoreStorage, new ICache[] { _memoryCache, _persistentCache }, _clock, expirationPolicy);
        }

        [ExportEx]
        public ICacheInvalidator CreateInvalidator()
        {
            // The cache array lists the persistent cache before the memory cache, the reverse of
            // the pipelines above.
            return new CacheInvalidator(new ICache[] { _persistentCache, _memoryCache }, _dependentKeyInvalidationStrategy);
        }
    }
}
