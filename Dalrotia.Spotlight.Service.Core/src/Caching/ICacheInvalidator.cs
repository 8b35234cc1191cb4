/*
 * Declares invalidation of one cache key or of all token-dependent keys.
 */
using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.Core.Caching
{
    public interface ICacheInvalidator
    {
        void Invalidate(ICacheKey key);

        void InvalidateTokenDependentKeys();
    }
}
