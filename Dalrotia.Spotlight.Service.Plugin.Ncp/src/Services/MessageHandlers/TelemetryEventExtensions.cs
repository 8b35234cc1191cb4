/*
 * Passes a telemetry event through each MTS sync enricher in collection order, giving each one the
 * event returned by the previous enricher along with the same outcome; with no enrichers, the
 * original event comes back unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    internal static class TelemetryEventExtensions
    {
        internal static ITelemetryEvent Enrich(this ITelemetryEvent telemetryEvent, IReadOnlyCollection<IMtsSyncTelemetryEnricher> enrichers, MtsSyncOutcomeMessage outcome)
            => enrichers.Aggregate(telemetryEvent, (evt, enricher) =>  enricher.Enrich(outcome, evt));
    }
}
