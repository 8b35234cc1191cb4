using System;
using System.Threading;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public interface ICacheSemaphoreStorage
    {
        /// <summary>
        /// The same semaphore for the same key and cache type, so all pipelines producing one entry
        /// of one cache take turns.
        /// </summary>
        SemaphoreSlim GetFor(string key, Type cacheType);
    }
}
