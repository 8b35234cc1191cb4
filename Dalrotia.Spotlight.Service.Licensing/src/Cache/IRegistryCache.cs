using Dalrotia.Spotlight.Common.Utils.Caching;

namespace Dalrotia.Spotlight.Service.Licensing.Cache
{
    /// <summary>
    /// The cache layer kept in the settings store, below the memory cache in the license pipeline.
    /// </summary>
    internal interface IRegistryCache : ICache
    {
    }
}
