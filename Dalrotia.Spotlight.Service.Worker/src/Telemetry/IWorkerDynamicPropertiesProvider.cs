using Dalrotia.Spotlight.Common.Telemetry;

namespace Dalrotia.Spotlight.Service.Worker.Telemetry
{
    /// <summary>
    /// A dynamic properties provider that the worker process admits.
    /// </summary>
    public interface IWorkerDynamicPropertiesProvider : IDynamicPropertiesProvider
    {
    }
}
