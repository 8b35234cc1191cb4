/*
 * Kinds of main menu entry.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    public enum MenuItemType
    {
        Page,
        NewPage,
        BetaPage,
        PrimeOrPro,
        CyberSale,
        Separator,
        Hidden,
        External,
        Build,
        AntivirusExplicitApply,
        ServiceStatus,
        DangerStatus,
        Reminder,
        /// <summary>
        /// These three are aliases holding the values of Page, Hidden and PrimeOrPro, so equality
        /// checks and switch cases cannot tell them apart.
        /// </summary>
        Instructions = Page,
        SecureBrowserWarmup = Hidden,
        GetPrimeOrProAction = PrimeOrPro
    }
}
