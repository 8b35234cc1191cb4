/*
 * Chooses between the embedded and the external browser strategy for each purchase flow run, based
 * on IInternetExplorerInfo.IsEmbeddingEnabled. Both strategies are held lazily, so only a strategy
 * whose branch is actually taken gets resolved, and an unused one is never created.
 */
using System;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Utils.Browser;
using Dalrotia.Spotlight.UI.Common.Url;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    [ExportEx(typeof(IFlowRunnerStrategy))]
    internal class FlowRunnerFacade : IFlowRunnerStrategy
    {
        private readonly IInternetExplorerInfo _internetExplorerInfo;
        private readonly Lazy<IExternalBrowserStrategy> _externalBrowserStrategy;
        private readonly Lazy<IEmbeddedBrowserStrategy> _embeddedBrowserStrategy;
        public FlowRunnerFacade(
            IInternetExplorerInfo internetExplorerInfo,
            Lazy<IExternalBrowserStrategy> externalBrowserStrategy,
            Lazy<IEmbeddedBrowserStrategy> embeddedBrowserStrategy)
        {
            _internetExplorerInfo = internetExplorerInfo;
            _externalBrowserStrategy = externalBrowserStrategy;
            _embeddedBrowserStrategy = embeddedBrowserStrategy;
        }


        public async Task<PurchaseFlowResult> RunAsync(UrlParams urlParams)
        {
            // The flag is read again on every call, so a change between runs switches the
            // strategy. The chosen strategy's result is returned unchanged.
            return _internetExplorerInfo.IsEmbeddingEnabled
                       ? await _embeddedBrowserStrategy.Value.RunAsync(urlParams)
                       : await _externalBrowserStrategy.Value.RunAsync(urlParams);
        }

        public async Task<PurchaseFlowResult> RunAsync(IUrlDetails urlDetails)
        {
            return _internetExplorerInfo.IsEmbeddingEnabled
                       ? await _embeddedBrowserStrategy.Value.RunAsync(urlDetails)
                       : await _externalBrowserStrategy.Value.RunAsync(urlDetails);
        }
    }
}
