namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// The scheduling bar shown on the smart scan results.
    /// </summary>
    public interface ISmartScanSchedulingBarViewModel
    {
    }
}
