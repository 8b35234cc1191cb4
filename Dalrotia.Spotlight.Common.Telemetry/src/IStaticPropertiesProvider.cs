namespace Dalrotia.Spotlight.Common.Telemetry
{
    /// <summary>
    /// Properties read once, when an event tracker is created, and sent with every event.
    /// </summary>
    public interface IStaticPropertiesProvider : IPropertiesProvider
    {
    }
}
