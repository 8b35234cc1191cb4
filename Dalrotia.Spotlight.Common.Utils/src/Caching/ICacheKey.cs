namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    /// <summary>
    /// Identifies a cache entry; ToString gives the key the caches store it under.
    /// </summary>
    public interface ICacheKey
    {
    }
}
