/*
 * Names three quick actions that the store can look up directly.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.FenneRix
{
    public enum KnownQuickActions
    {
        TurnOnVpn,

        FindOutdatedApps,

        StartQuickScan
    }
}
