/*
 * Lists the six statuses a status banner can show, from all up to date through updating.
 */
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.StatusBanner
{
    public enum BannerState
    {
        AllUpToDate,
        UpdateSuccess,
        Outdated,
        UpdateFailed,
        RestartRequired,
        Updating
    }
}
