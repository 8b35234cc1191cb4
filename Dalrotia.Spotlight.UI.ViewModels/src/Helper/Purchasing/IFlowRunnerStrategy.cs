/*
 * Runs a purchase flow from URL parameters or from URL details and returns a PurchaseFlowResult.
 */
using Dalrotia.Spotlight.UI.Common.Url;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public interface IFlowRunnerStrategy
    {
        Task<PurchaseFlowResult> RunAsync(UrlParams urlParams);
        Task<PurchaseFlowResult> RunAsync(IUrlDetails urlDetails);
    }
}
