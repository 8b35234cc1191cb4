/*
 * Declares the scan workflow entry points and the set of view states the software updater screen
 * can be in.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    public interface ISoftwareUpdaterWorkflow
    {
        void ShowCurrentState();

        void StartScan();

        void ResetScanError();
    }

    public enum ViewState
    {
        None,
        Intro,
        Progress,
        ScanResult,
        ScanStarting,
        Error,
        ErrorAcknowledged,
        ErrorNoInternetConnection
    }
}
