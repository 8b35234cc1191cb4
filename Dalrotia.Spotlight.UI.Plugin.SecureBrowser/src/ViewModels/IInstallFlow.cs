/*
 * Contract for an install flow: callers initialize it, install with arguments, retry or open the
 * browser, and follow progress through the event or the last value.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.SecureBrowser.ViewModels
{
    public interface IInstallFlow
    {
        event System.EventHandler<InstallationProgress> ProgressChanged;
        InstallationProgress? CurrentProgress { get; }

        void Initialize();
        void Install(InstallArgs args);
        void TryAgain();
        void OpenBrowser();
    }
}
