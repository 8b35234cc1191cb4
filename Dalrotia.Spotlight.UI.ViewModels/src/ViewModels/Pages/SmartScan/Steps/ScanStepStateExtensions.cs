/*
 * Counts every state other than Idle and Scanning as completed, including Failed and the aliases.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps
{
    public static class ScanStepStateExtensions
    {
        public static bool IsCompleted(this ScanStepState scanStepState)
        {
            return scanStepState != ScanStepState.Idle && scanStepState != ScanStepState.Scanning;
        }
    }
}
