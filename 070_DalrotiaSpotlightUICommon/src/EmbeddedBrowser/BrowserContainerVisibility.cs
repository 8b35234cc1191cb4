namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public enum BrowserContainerVisibility
    {
        Collapsed,
        Minimized,
        Visible,
    }
}
