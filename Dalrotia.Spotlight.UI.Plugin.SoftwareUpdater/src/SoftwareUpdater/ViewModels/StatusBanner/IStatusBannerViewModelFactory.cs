/*
 * Creates a StatusBannerViewModel from the app collection, the current filter mode and four
 * commands for rescan, restart now, show apps and cancel, so the banner can start those actions.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner
{
    public interface IStatusBannerViewModelFactory
    {
        StatusBannerViewModel Create(AppViewModelCollection apps, AppsFilterMode filterMode, ICommand rescanCommand,
            ICommand restartNowCommand, ICommand showAppsCommand, ICommand cancelCommand);
    }
}
