namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    /// <summary>
    /// How a page wants the left main menu shown; only Visible (also written Show) shows it.
    /// </summary>
    public enum LeftMenuVisibility
    {
        None,
        Visible,
        Show = Visible,
        Collapsed,
        Hide,
        HiddenUntilTermsAccepted,
        HideIfOnlyOnePage
    }
}
