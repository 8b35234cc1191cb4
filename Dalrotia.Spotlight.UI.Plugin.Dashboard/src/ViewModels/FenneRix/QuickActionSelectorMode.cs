/*
 * Whether a quick action selection adds a new tile or replaces one.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix
{
    public enum QuickActionSelectorMode
    {
        Add,

        Replace
    }
}
