/*
 * Creates one SelectAppsListItem for the exclusion settings from a single CachedProduct per call.
 */
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.Settings.Exclusion
{
    public interface ISelectAppsListItemFactory
    {
        SelectAppsListItem Create(CachedProduct product);
    }
}
