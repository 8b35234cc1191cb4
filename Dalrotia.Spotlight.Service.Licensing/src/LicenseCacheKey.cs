/*
 * Provides the one shared cache key, built on the base name "Cache.Licenses", through Instance.
 */
using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.Licensing
{
    internal class LicenseCacheKey : CacheKey
    {
        private LicenseCacheKey() : base("Cache.Licenses")
        {
        }

        public static ICacheKey Instance { get; } = new LicenseCacheKey();
    }
}
