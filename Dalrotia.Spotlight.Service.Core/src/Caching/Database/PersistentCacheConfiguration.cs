/*
 * Supplies fixed persistent-cache settings: a 15-minute default expiration and a database file
 * named cache.dbs in the application path.
 */
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Caching.Database
{
    [ExportEx(typeof(IPersistentCacheConfiguration))]
    class PersistentCacheConfiguration : IPersistentCacheConfiguration
    {
        public TimeSpan DefaultExpirationTimeout { get; } = TimeSpan.FromMinutes(15);
        public string FileName { get; } = Path.Combine(ProductDefinitions.AppPath, "cache.dbs");
    }
}
