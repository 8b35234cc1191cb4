/*
 * Sends one telemetry event per message sync outcome, carrying the success flag, outcome and
 * source, plus the exception text and campaign ids when present. Before sending, it lets each
 * injected IMtsSyncTelemetryEnricher, such as DnsInformationEnricher, add its own properties.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Core.Telemetry;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync
{
    [ExportEx(typeof(IMtsSyncOutcomeMessageHandler))]
    internal sealed class TelemetryHandler : IMtsSyncOutcomeMessageHandler
    {
        private readonly ITelemetry _telemetry;

        private readonly IReadOnlyCollection<IMtsSyncTelemetryEnricher> _telemetryEnrichers;

        public TelemetryHandler(ITelemetry telemetry, IReadOnlyCollection<IMtsSyncTelemetryEnricher> telemetryEnrichers)
        {
            _telemetry = telemetry;
            _telemetryEnrichers = telemetryEnrichers;
        }

        public void Handle(MtsSyncOutcomeMessage outcome)
        {
            // A null campaign list is treated as empty, which leaves the CampaignIds property off
            // the event.
            var campaignIds = outcome.CampaignIds ?? Enumerable.Empty<CampaignId>();

            _telemetry.CreateEvent("Spotlight Message Sync")
                .WithProperty("Success", outcome.IsSuccessful.ToString())
                .WithProperty("Outcome", outcome.Outcome.ToString())
                .WithProperty("Source", outcome.Source.ToString())
                .WithOptionalProperty(GetExceptionProperty(outcome))
                .WithOptionalProperty(GetCampaignIdsProperty(campaignIds))
                .Enrich(_telemetryEnrichers, outcome)
                .Send();
        }

        private static Maybe<TelemetryEventProperty> GetExceptionProperty(MtsSyncOutcomeMessage message)
        {
            // Exception.ToString includes type, message and stack trace, so the property holds the
            // full exception text.
            return message.Exception
                .AsMaybe()
                .Select(ex => new TelemetryEventProperty("Exception", ex.ToString()));
        }

        private static Maybe<TelemetryEventProperty> GetCampaignIdsProperty(IEnumerable<CampaignId> campaignIds)
        {
            var campaignIdStrings = campaignIds.Select(x => x.Id).ToArray();
            // An empty list gives None, so no empty CampaignIds property is sent; otherwise the
            // ids go as one string array.
            if (!campaignIdStrings.Any())
            {
                return Maybe<TelemetryEventProperty>.None;
            }

            return new TelemetryEventProperty("CampaignIds", campaignIdStrings);
        }
    }
}
