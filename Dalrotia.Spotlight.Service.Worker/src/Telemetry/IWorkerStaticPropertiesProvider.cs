using Dalrotia.Spotlight.Common.Telemetry;

namespace Dalrotia.Spotlight.Service.Worker.Telemetry
{
    /// <summary>
    /// A static properties provider that the worker process admits.
    /// </summary>
    public interface IWorkerStaticPropertiesProvider : IStaticPropertiesProvider
    {
    }
}
