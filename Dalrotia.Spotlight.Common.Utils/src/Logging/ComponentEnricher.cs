/*
 * Adds a "component" property to Serilog log events. It keeps one shared enricher per Component
 * value, so LoggerFactory can reuse the same object for every logger of that component.
 */
using System.Collections.Concurrent;
using Serilog.Core;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    internal class ComponentEnricher : ILogEventEnricher
    {
        public const string KeyName = "component";

        private static readonly ConcurrentDictionary<Component, ComponentEnricher> Cache =
            new ConcurrentDictionary<Component, ComponentEnricher>();

        private readonly Component _component;

        private ComponentEnricher(Component component)
        {
            _component = component;
        }

        public static ComponentEnricher Get(Component component)
        {
            // Duplicate requests for a component get the single stored instance, even if two
            // threads race and both build one.
            return Cache.GetOrAdd(component, c => new ComponentEnricher(c));
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // ToString writes the enum member's name, or its number for a value that names no
            // member. An existing "component" property on the event is left as it is.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(KeyName, _component.ToString()));
        }
    }
}
