namespace Dalrotia.Spotlight.Common.Telemetry
{
    /// <summary>
    /// Properties read again for each event, when it is sent.
    /// </summary>
    public interface IDynamicPropertiesProvider : IPropertiesProvider
    {
    }
}
