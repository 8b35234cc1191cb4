using Dalrotia.Spotlight.Common.Telemetry;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Properties sent with the heartbeat event.
    /// </summary>
    public interface IHeartbeatPropertiesProvider : IPropertiesProvider
    {
    }
}
