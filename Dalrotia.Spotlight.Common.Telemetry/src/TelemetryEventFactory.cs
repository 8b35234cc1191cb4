/*
 * Implements ITelemetry by returning a new TelemetryEvent builder for every CreateEvent call. All
 * builders share the injected telemetry service, but events never share properties.
 */
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Telemetry;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Telemetry
{
    [ExportEx(typeof(ITelemetry))]
    internal sealed class TelemetryEventFactory : ITelemetry
    {
        private readonly ITelemetryServiceBase _telemetryService;

        public TelemetryEventFactory(ITelemetryServiceBase telemetryService)
            => _telemetryService = telemetryService;

        public ITelemetryEvent CreateEvent(string name)
            => new TelemetryEvent(_telemetryService, name);
    }
}
