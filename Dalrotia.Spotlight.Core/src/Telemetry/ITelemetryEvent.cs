using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Core.Telemetry
{
    /// <summary>
    /// An event being built: each With call adds a property and returns the same event, Send
    /// hands it on.
    /// </summary>
    public interface ITelemetryEvent
    {
        ITelemetryEvent WithProperty(string name, object value);

        ITelemetryEvent WithProperty(TelemetryEventProperty property);

        /// <summary>
        /// Adds the property only when the value is true.
        /// </summary>
        ITelemetryEvent WithOptionalProperty(string name, bool value);

        /// <summary>
        /// Adds the property only when there is one.
        /// </summary>
        ITelemetryEvent WithOptionalProperty(Maybe<TelemetryEventProperty> property);

        void Send();
    }
}
