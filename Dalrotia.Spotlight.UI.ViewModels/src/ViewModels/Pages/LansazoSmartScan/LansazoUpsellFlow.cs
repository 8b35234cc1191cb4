/*
 * Starts the shared upsell flow with the LansazoSmartScan URL source and raises ShowDetails once
 * the purchase ends with an updated license.
 */
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx(typeof(ILansazoUpsellFlow))]
    public class LansazoUpsellFlow : ILansazoUpsellFlow
    {
        private readonly IUpsellFlow _upsellFlow;

        public LansazoUpsellFlow(IUpsellFlow upsellFlow)
        {
            _upsellFlow = upsellFlow;
        }

        public event System.Action ShowDetails;

        public void RunAsync()
        {
            // The caller does not wait; the continuation runs after the flow finishes, possibly on
            // another thread, and reading Result rethrows a failure of the flow inside the
            // continuation.
            _upsellFlow.RunAsync(UrlSource.LansazoSmartScan, null, null)
                .ContinueWith(t =>
                {
                    if (t.Result == PurchaseFlowResult.LicenseUpdated)
                    {
                        ShowDetails?.Invoke();
                    }
                });
        }
    }
    
}
