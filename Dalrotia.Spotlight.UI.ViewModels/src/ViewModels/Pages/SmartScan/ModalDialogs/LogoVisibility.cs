namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs
{
    /// <summary>
    /// How a modal dialog shows the product logo.
    /// </summary>
    public enum LogoVisibility
    {
        Visible,
        AllPages
    }
}
