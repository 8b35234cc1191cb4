/*
 * Scan step states; the extra names are aliases that share values, so Good, Well and ScanOk all
 * equal Finished.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    public enum ScanStepState
    {
        Idle,
        Scanning,
        Finished,
        Failed,
        Issue,
        MajorIssue,
        Good = Finished,
        Well = Finished,
        StandBy = Idle,
        ScanOk = Finished,
        ScanWarning = Issue,
        ScanBad = MajorIssue
    }
}
