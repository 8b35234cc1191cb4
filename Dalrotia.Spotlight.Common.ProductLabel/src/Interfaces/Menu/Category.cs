/*
 * Categories a main menu item can belong to; None is the first value, 0.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    public enum Category
    {
        None,
        SmartScan,
        Security,
        Privacy,
        Performance,
        AppStore,
        AboutTab,
        BetaInformationTab,
        DesktopToMobileTab,
        IdentityAssistantProxy
    }
}
