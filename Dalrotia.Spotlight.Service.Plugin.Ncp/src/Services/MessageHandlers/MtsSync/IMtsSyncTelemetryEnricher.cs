/*
 * Declares adding data from an MtsSyncOutcomeMessage to a telemetry event and returning the event
 * to use.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Core.Telemetry;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync
{
    internal interface IMtsSyncTelemetryEnricher
    {
        ITelemetryEvent Enrich(MtsSyncOutcomeMessage outcome, ITelemetryEvent telemetryEvent);
    }
}
