using System;

namespace Dalrotia.Spotlight.Core.Telemetry
{
    /// <summary>
    /// One name and value of a telemetry event; it travels to the service inside the event
    /// arguments.
    /// </summary>
    [Serializable]
    public sealed class TelemetryEventProperty
    {
        public TelemetryEventProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
