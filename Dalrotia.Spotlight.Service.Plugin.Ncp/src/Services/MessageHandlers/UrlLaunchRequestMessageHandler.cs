/*
 * Opens URLs requested by URL launch messages after enriching them with IPM identifier query
 * parameters. Handle builds a MessageId from the request's NCP message id and parses the URL as
 * absolute. It then asks a factory for an identifier parameters provider bound to that id and
 * display context, and has an enricher built from that provider and the merge strategy rewrite the
 * URI. The result is launched in the request's mode; a parse failure or an empty enrichment counts
 * as not launched. Telemetry is sent for each request under the type "launchurl" with the outcome.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog;
using IUrlLauncher = Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.IUrlLauncher;
using Dalrotia.Spotlight.Core.Foundation;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class UrlLaunchRequestMessageHandler : IMessageHandler
    {
        private readonly IUrlLauncher _urlLauncher;
        private readonly INcpTelemetryForwarder _ncpTelemetry;
        private readonly IUrlQueryParametersMergeStrategy _mergeStrategy;
        private readonly IFactory<MessageId, DisplayContext, IIpmIdentifierQueryParamsProvider> _parametersProviderFactory;
        private readonly IFactory<IQueryParametersProvider, IUrlQueryParametersMergeStrategy, IUrlQueryEnricher> _enricherFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UrlLaunchRequestMessageHandler>();

        public UrlLaunchRequestMessageHandler(IUrlLauncher urlLauncher, 
                                              INcpTelemetryForwarder forwarder,
                                              IUrlQueryParametersMergeStrategy mergeStrategy,
                                              IFactory<MessageId, DisplayContext, IIpmIdentifierQueryParamsProvider> parametersProviderFactory,
                                              IFactory<IQueryParametersProvider, IUrlQueryParametersMergeStrategy, IUrlQueryEnricher> enricherFactory)
        {
            _urlLauncher = urlLauncher;
            _ncpTelemetry = forwarder;
            _mergeStrategy = mergeStrategy;
            _parametersProviderFactory = parametersProviderFactory;
            _enricherFactory = enricherFactory;
        }

        public bool CanHandle(MessageBase message)
        {
            // Id and runtime type are both checked so the cast in Handle holds for accepted
            // messages.
            return message.Id == URLLaunchRequest.MessageId &&
                   message is URLLaunchRequest;
        }

        public MessageBase Handle(MessageBase message)
        {
            var request = (URLLaunchRequest) message;
            var id = MessageId.Create(request.NcpMessageId);

            // Select runs the launcher only when a URI exists, and ValueOr turns an absent URI
            // into false.
            var isLaunched = TryCreateUri(request.Url, id, request.DisplayContext)
                                    .Select(uri => _urlLauncher.TryLaunch(uri, request.Mode))
                                    .ValueOr(false);

            // Telemetry uses the string form of the MessageId built above rather than the raw
            // request field.
            _ncpTelemetry.Send(id.ToString(), "launchurl", isLaunched, request.DisplayContext);

            return new MessageBase<Nil> { Result = isLaunched };
        }

        private Maybe<Uri> TryCreateUri(string urlString, MessageId id, DisplayContext displayContext)
        {
            // Relative or malformed strings are rejected here; the URL text itself is not written
            // to the log.
            if (!Uri.TryCreate(urlString, UriKind.Absolute, out var uri))
            {
                _logger.Error("Failed to parse the url to launch");
                return Maybe.None;
            }

            // A new provider and enricher are created per request because the provider depends on
            // this message's id and display context.
            var ipmQueryParamsProvider = _parametersProviderFactory.Create(id, displayContext);

            return _enricherFactory.Create(ipmQueryParamsProvider, _mergeStrategy).Enrich(uri);
        }
    }

}
