/*
 * Telemetry enricher for message sync outcomes. When the sync failed because a host name could not
 * be resolved, it checks whether each of three fixed host names resolves now and adds one true or
 * false property per host to the event. For any other outcome the event passes through unchanged.
 */
using Dalrotia.Functional;
using System.Net;
using System.Linq;
using DryIocAttributes;
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils.Networking;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface.Services;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync
{
    [ExportEx(typeof(IMtsSyncTelemetryEnricher))]
    internal sealed class DnsInformationEnricher : IMtsSyncTelemetryEnricher
    {
        private readonly IDnsResolver _dnsResolver;

        private readonly IReadOnlyCollection<string> _hostNames = new List<string> { "mts.vendor.example", "vendor.example", "product.example" };

        public DnsInformationEnricher(IDnsResolver dnsResolver)
        {
            _dnsResolver = dnsResolver;
        }

        public ITelemetryEvent Enrich(MtsSyncOutcomeMessage outcome, ITelemetryEvent telemetryEvent)
        {
            // Aggregate threads the event through each host in list order, each step adding a
            // property named "DNS host <name> resolvable".
            return IsNameResolutionFailure(outcome.Exception)
                ? _hostNames.Aggregate(telemetryEvent, (evt, hostName) => AddNameResolutionInformation(hostName, evt))
                : telemetryEvent;
        }

        private ITelemetryEvent AddNameResolutionInformation(string hostName, ITelemetryEvent telemetryEvent)
        {
            // Any successful lookup counts as resolvable, whatever addresses it returns; any error
            // counts as not.
            var resolvable = _dnsResolver.GetIpAddresses(hostName)
                .Match(success: _ => true, error: _ => false);

            return telemetryEvent.WithProperty($"DNS host {hostName} resolvable", resolvable);
        }

        private static bool IsNameResolutionFailure(Exception exception)
        {
            // Only the inner exception is inspected; a null exception, or an inner exception of
            // another type, gives false.
            var webException = exception?.InnerException as WebException;
            if (webException is null)
            {
                return false;
            }

            var status = webException.Status;
            if (status == WebExceptionStatus.NameResolutionFailure || status == WebExceptionStatus.ProxyNameResolutionFailure)
            {
                return true;
            }

            return false;
        }
    }
}
