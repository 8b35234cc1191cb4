using System;
using System.Collections.Concurrent;
using System.Threading;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    [ExportEx(typeof(ICacheSemaphoreStorage))]
    public class CacheSemaphoreStorage : ICacheSemaphoreStorage
    {
        private readonly ConcurrentDictionary<(string, Type), SemaphoreSlim> _semaphores =
            new ConcurrentDictionary<(string, Type), SemaphoreSlim>();

        public SemaphoreSlim GetFor(string key, Type cacheType)
        {
            return _semaphores.GetOrAdd((key, cacheType), _ => new SemaphoreSlim(1, 1));
        }
    }
}
