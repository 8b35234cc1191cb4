/*
 * Wraps a System.Runtime.Caching memory cache so that items of one reference type can be stored
 * with a relative lifetime and later checked by key.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
  using System;
  using System.Runtime.Caching;

  using Dalrotia.Common.Guards;
  using Dalrotia.Spotlight.Common.Utils.Timer;

  using DryIocAttributes;

  [ExportEx(typeof(IMemoryCache<>))]
  internal sealed class MemoryCache<T> : IMemoryCache<T>
    where T : class
  {
    private readonly IClock _clock;
    private readonly System.Runtime.Caching.MemoryCache _cache;

    public MemoryCache(IClock clock)
    {
      _clock = clock;
      // The cache name includes the closed generic type, so each T gets its own named cache
      // instance.
      _cache = new System.Runtime.Caching.MemoryCache($"{nameof(MemoryCache)}-{GetType()}");
    }

    public void Set(string key, T item, TimeSpan expiration)
    {
      Guard.NotNullOrWhitespace(key, nameof(key));
      Guard.NotNull(item, nameof(item));
      Guard.NotNegative(expiration, nameof(expiration));

      // Expiry is absolute: the lifetime is added to the injected clock's current UTC time, so a
      // five-minute expiration set at 12:00 ends at 12:05.
      _cache.Set(key, item, _clock.UtcNow.Add(expiration));
    }

    public bool Contains(string key)
    {
      return _cache.Contains(key);
    }

    public void Dispose()
    {
      _cache?.Dispose();
    }
  }
}
