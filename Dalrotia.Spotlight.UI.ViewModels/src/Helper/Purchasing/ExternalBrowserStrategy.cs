/*
 * Runs the purchase flow by opening the plans page in the external browser through
 * IExternalBrowserOpenHelper. Both overloads report PurchaseFlowResult.None, since no outcome
 * comes back from the browser.
 */
using System.Threading.Tasks;

using Dalrotia.Spotlight.UI.Common.Url;

using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    [ExportEx(typeof(IExternalBrowserStrategy))]
    internal class ExternalBrowserStrategy : IExternalBrowserStrategy
    {
        private readonly IExternalBrowserOpenHelper _externalBrowserOpenHelper;

        public ExternalBrowserStrategy(IExternalBrowserOpenHelper externalBrowserOpenHelper)
        {
            _externalBrowserOpenHelper = externalBrowserOpenHelper;
        }

        public async Task<PurchaseFlowResult> RunAsync(UrlParams urlParams)
        {
            await _externalBrowserOpenHelper.OpenPlansPageAsync(urlParams);

            return PurchaseFlowResult.None;
        }

        public Task<PurchaseFlowResult> RunAsync(IUrlDetails urlDetails)
        {
            // Opens the already-built URI directly and returns a completed task without awaiting
            // anything.
            _externalBrowserOpenHelper.Open(urlDetails.Uri);
            return Task.FromResult(PurchaseFlowResult.None);
        }
    }
}
