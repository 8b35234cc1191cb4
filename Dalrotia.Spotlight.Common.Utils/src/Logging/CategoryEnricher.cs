/*
 * Adds a "category" property to each Serilog log event it enriches. It hands out one shared
 * enricher per category string, so asking for the same category again returns the same object.
 */
using System.Collections.Concurrent;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    internal class CategoryEnricher : ILogEventEnricher
    {
        public const string KeyName = "category";

        private static readonly ConcurrentDictionary<string, CategoryEnricher> Cache =
            new ConcurrentDictionary<string, CategoryEnricher>();

        private readonly string _category;

        private CategoryEnricher(string category)
        {
            _category = category;
        }

        public static CategoryEnricher Get(string category)
        {
            // GetOrAdd may run the constructor lambda more than once when threads race, but only
            // one instance is stored and returned to every caller. A null category throws, because
            // ConcurrentDictionary rejects null keys.
            return Cache.GetOrAdd(category, c => new CategoryEnricher(c));
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // An event that already carries a "category" property keeps its own value.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(KeyName, _category));
        }
    }
}
