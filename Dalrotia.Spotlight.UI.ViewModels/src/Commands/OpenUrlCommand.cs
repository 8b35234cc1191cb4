/*
 * Handles the OpenUrl command-line action. It URL-decodes the argument, parses it as an absolute
 * Uri and checks it with IUrlSecurityVerifier. It then enriches the query with the default
 * provider's parameters, using the merge strategy, and hands the result to the flow runner. Input
 * that fails parsing or the security check is logged as a warning and dropped.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;
using Serilog;
using IQueryParametersProvider = Dalrotia.Spotlight.Common.Utils.Networking.Url.IQueryParametersProvider;
using IUrlQueryEnricher = Dalrotia.Spotlight.Common.Utils.Networking.Url.IUrlQueryEnricher;

namespace Dalrotia.Spotlight.UI.ViewModels.Commands
{
    [ExportEx(typeof(ICommandLineAction), IfAlreadyExported.AppendNotKeyed)]
    internal class OpenUrlCommand : ICommandLineAction
    {
        private readonly IFlowRunnerStrategy _flowRunnerStrategy;
        private readonly IUrlQueryParametersMergeStrategy _mergeStrategy;
        /// <summary>
        /// Builds an IUrlQueryEnricher from a parameter provider and a merge strategy. A new
        /// enricher is created on every execution.
        /// </summary>
        private readonly IFactory<IQueryParametersProvider, IUrlQueryParametersMergeStrategy, IUrlQueryEnricher> _enricherFactory;
        private readonly IDefaultNcpQueryParametersProvider _parameterProvider;
        private readonly IUrlSecurityVerifier _urlSecurityVerifier;
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpenUrlCommand>();

        public OpenUrlCommand(
            IFlowRunnerStrategy flowRunnerStrategy,
            IUrlQueryParametersMergeStrategy mergeStrategy,
            IFactory<IQueryParametersProvider, IUrlQueryParametersMergeStrategy, IUrlQueryEnricher> enricherFactory,
            IDefaultNcpQueryParametersProvider parameterProvider,
            IUrlSecurityVerifier urlSecurityVerifier)
        {
            _flowRunnerStrategy = flowRunnerStrategy;
            _mergeStrategy = mergeStrategy;
            _enricherFactory = enricherFactory;
            _parameterProvider = parameterProvider;
            _urlSecurityVerifier = urlSecurityVerifier;
        }

        public CommandLineActionId ActionId => CommandLineActionId.OpenUrl;

        /// <summary>
        /// Opens the URL given on the command line, with the default in-product message
        /// parameters merged into its query. Only secure URLs of the vendor are opened.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            var uri = DecodeUri(parameter);
            // Both an unparsable argument and a parsed URL rejected by IsSecure end here. The
            // warning logs the raw, still-encoded parameter, not the decoded one.
            if (!uri.HasValue(_urlSecurityVerifier.IsSecure))
            {
                _logger.Warning("Not opening the url {Url}: it is not a valid secure url", parameter);
                return;
            }

            var enrichedUri = _enricherFactory.Create(_parameterProvider, _mergeStrategy).Enrich(uri.ValueOrDefault());
            // The enriched URL is tagged with UrlType.Ncp and UrlSource.Ncp. The flow result is
            // only logged at debug level and is not returned to the caller.
            var result = await _flowRunnerStrategy.RunAsync(new UrlDetails(enrichedUri, UrlType.Ncp, UrlSource.Ncp));
            _logger.Debug("Url flow finished: {Result}", result);
        }

        private static Maybe<Uri> DecodeUri(string uriString)
        {
            // WebUtility.UrlDecode turns %XX escapes into characters and + into spaces, so
            // %3A%2F%2F becomes ://. A null argument decodes to null, and TryCreate then fails.
            // Relative URLs fail too, because UriKind.Absolute is required.
            if (!Uri.TryCreate(WebUtility.UrlDecode(uriString), UriKind.Absolute, out var uri))
            {
                return Maybe<Uri>.None;
            }

            return uri;
        }
    }
}
