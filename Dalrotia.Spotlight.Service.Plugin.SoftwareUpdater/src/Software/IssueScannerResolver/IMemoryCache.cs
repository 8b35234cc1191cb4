/*
 * Defines a keyed cache with expiring entries; T is contravariant, so a cache of a base type fits
 * where a derived one is expected.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    using System;
    using System.Runtime.Caching;
    using Dalrotia.Functional;

    internal interface IMemoryCache<in T> where T : class
    {
        void Set(string key, T item, TimeSpan expiration);

        bool Contains(string key);
    }
}
