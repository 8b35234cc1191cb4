/*
 * Scanner view contract with a read-only IsInProgressView flag and seven void Show methods. Three
 * of them take a session id string that selects which session is shown.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    public interface IScannerProxyViewModel
    {
        bool IsInProgressView { get; }

        void ShowScanProgress(string sessionId);

        void ShowActiveScans();

        void ShowEditScan();

        void ShowIntro();

        void ShowManageScans();

        void ShowScanResults(string sessionId);

        void ShowScanDetails(string sessionId);
    }
}
