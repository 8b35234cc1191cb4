/*
 * Selects whether the app list shows every app or only outdated ones.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    public enum AppsFilterMode
    {
        ShowAll,
        ShowOutdated
    }
}
