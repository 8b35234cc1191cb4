/*
 * Fluent builder for one telemetry event. Properties are appended in call order, every method
 * returns the same instance, and Send passes the name plus a copy of the current properties to the
 * telemetry service. Send may run more than once, each time with everything added so far. Later
 * additions never alter an array that was already sent.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Telemetry;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Telemetry
{
    internal sealed class TelemetryEvent : ITelemetryEvent
    {
        private readonly ITelemetryServiceBase _telemetryService;
        private readonly string _eventName;
        private readonly List<TelemetryEventProperty> _properties = new List<TelemetryEventProperty>();

        public TelemetryEvent(ITelemetryServiceBase telemetryService, string eventName)
        {
            _telemetryService = telemetryService;
            _eventName = eventName;
        }

        public ITelemetryEvent WithProperty(string name, object value)
        {
            return WithProperty(new TelemetryEventProperty(name, value));
        }

        public ITelemetryEvent WithProperty(TelemetryEventProperty property)
        {
            _properties.Add(property);
            return this;
        }

        /// <summary>
        /// false adds nothing rather than a false property. true adds the property with value true.
        /// </summary>
        public ITelemetryEvent WithOptionalProperty(string name, bool value)
        {
            if (!value)
            {
                return this;
            }
            return WithProperty(name, true);
        }

        public ITelemetryEvent WithOptionalProperty(Maybe<TelemetryEventProperty> property)
        {
            // Adds the property only when the Maybe holds a value; when it is empty, nothing
            // changes.
            property.MatchSome(_properties.Add);
            return this;
        }

        public void Send()
        {
            _telemetryService.TrackEvent(new TelemetryEventArgs(_eventName, _properties.ToArray()));
        }
    }
}
