namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    /// <summary>
    /// Builds the steps the smart scan progress page shows.
    /// </summary>
    public interface IScanStepProvider
    {
        ScanStepCollection GetScanSteps();
    }
}
