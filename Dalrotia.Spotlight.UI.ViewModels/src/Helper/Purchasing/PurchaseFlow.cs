/*
 * Entry point for both upsell and renewal purchase flows, registered under both interfaces. Each
 * public overload turns its input into a function that yields UrlParams and passes that function
 * to the private RunAsync. The private RunAsync builds the parameters and hands them to the flow
 * runner strategy inside a try block. Any exception, including one thrown while building the
 * parameters, is logged and returned as PurchaseFlowResult.None, so callers never see a failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Url;

using DryIocAttributes;
using Serilog;

using Component = Dalrotia.Spotlight.Common.Utils.Logging.Component;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    [ExportEx(typeof(IUpsellFlow))]
    [ExportEx(typeof(IRenewalFlow))]
    internal class PurchaseFlow : IUpsellFlow, IRenewalFlow
    {
        private readonly IFlowRunnerStrategy _flowRunnerStrategy;
        private readonly IUrlParamsFactory _urlParamsFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<PurchaseFlow>(Component.UI);

        public PurchaseFlow(
            IFlowRunnerStrategy flowRunnerStrategy,
            IUrlParamsFactory urlParamsFactory)
        {
            _flowRunnerStrategy = flowRunnerStrategy;
            _urlParamsFactory = urlParamsFactory;
        }

        public async Task<PurchaseFlowResult> RunAsync(UrlSource source, string module = null, IReadOnlyDictionary<string, string> additionalParameters = null)
        {
            return await RunAsync(() => _urlParamsFactory.CreatePurchaseUrlParams(source, module, additionalParameters));
        }

        public async Task<PurchaseFlowResult> RunAsync(UrlParams urlParams)
        {
            return await RunAsync(() => urlParams);
        }

        public async Task<PurchaseFlowResult> RunAsync(IReadOnlyDictionary<string, string> parameters)
        {
            // Callers that pass only a dictionary are treated as coming from UrlSource.IH360, with
            // no module.
            return await RunAsync(UrlSource.IH360, null, parameters);
        }

        private async Task<PurchaseFlowResult> RunAsync(System.Func<UrlParams> urlParamsFactory)
        {
            try
            {
                // The factory is called inside the try, so exceptions from CreatePurchaseUrlParams
                // are caught and logged as well.
                return await _flowRunnerStrategy.RunAsync(urlParamsFactory());
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, "Failed to start Purchase flow");

                return PurchaseFlowResult.None;
            }
        }
    }
}
