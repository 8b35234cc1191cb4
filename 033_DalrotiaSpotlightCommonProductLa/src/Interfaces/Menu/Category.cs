namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    /// <summary>
    /// Menu grouping; None marks items outside any group.
    /// </summary>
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
        IdentityAssistantProxy,

        // The dashboards of the VPN and speedup products and the product page of the software
        // updater, each a page of its own.
        Dashboard,
        Product
    }
}
