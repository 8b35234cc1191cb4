namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    public partial class LansazoSmartScanProgressViewModel
    {
        /// <summary>
        /// True while the scan being shown is the last one of the current step.
        /// </summary>
        private bool IsLastScan()
        {
            return _currentScanIndex >= CurrentStep.Scans.Count - 1;
        }
    }
}
