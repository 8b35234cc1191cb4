/*
 * Builds the caching pipeline for license mapping containers by wiring injected parts into a
 * ChainedCachingPipeline. The constructor only stores its dependencies. Create passes the
 * semaphore storage, clock and expiration policy through unchanged, and lists the memory cache
 * before the registry cache as the chain's caches.
 */
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing.Cache
{
    internal class LicenseCachingPipelineFactory
    {
        private readonly ICacheSemaphoreStorage _cacheSemaphoreStorage;
        private readonly MemoryCache _memoryCache;
        private readonly IRegistryCache _registryCache;
        private readonly IClock _clock;
        private readonly ICacheExpirationPolicy<LicenseMappingContainer> _expirationPolicy;

        public LicenseCachingPipelineFactory(
            ICacheSemaphoreStorage cacheSemaphoreStorage,
            MemoryCache memoryCache,
            IRegistryCache registryCache,
            IClock clock,
            ICacheExpirationPolicy<LicenseMappingContainer> expirationPolicy)
        {
            _cacheSemaphoreStorage = cacheSemaphoreStorage;
            _memoryCache = memoryCache;
            _registryCache = registryCache;
            _clock = clock;
            _expirationPolicy = expirationPolicy;
        }

        /// <summary>
        /// ExportEx on this method registers the result of Create with the container as the
        /// pipeline export. The injected expiration policy is the one exported for that interface,
        /// which LicenseCacheExpirationPolicy provides.
        /// </summary>
        [ExportEx]
        public ICachingPipeline<LicenseMappingContainer> Create()
        {
            return new ChainedCachingPipeline<LicenseMappingContainer>(
                _cacheSemaphoreStorage,
                new ICache[] {_memoryCache, _registryCache},
                _clock,
                _expirationPolicy);
        }
    }
}
