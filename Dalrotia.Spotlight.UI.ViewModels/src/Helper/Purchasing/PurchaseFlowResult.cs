/*
 * Flow outcome with only two distinct values: Success and Purchased equal LicenseUpdated, and
 * Failed equals None.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing
{
    public enum PurchaseFlowResult
    {
        None,
        LicenseUpdated,
        Success = LicenseUpdated,
        Purchased = LicenseUpdated,
        Failed = None
    }
}
