using Dalrotia.Spotlight.Common.Telemetry;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    /// <summary>
    /// Properties sent with the AARRR funnel events.
    /// </summary>
    public interface IAarrrPropertiesProvider : IPropertiesProvider
    {
    }

    /// <summary>
    /// An AARRR properties provider that the worker process admits too.
    /// </summary>
    public interface IWorkerAarrrPropertiesProvider : IAarrrPropertiesProvider
    {
    }
}
