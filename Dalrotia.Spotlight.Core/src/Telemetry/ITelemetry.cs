namespace Dalrotia.Spotlight.Core.Telemetry
{
    /// <summary>
    /// Starts a telemetry event; nothing is sent until the event's Send.
    /// </summary>
    public interface ITelemetry
    {
        ITelemetryEvent CreateEvent(string name);
    }
}
