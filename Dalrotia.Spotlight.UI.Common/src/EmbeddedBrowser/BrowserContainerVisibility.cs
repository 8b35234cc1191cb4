/*
 * Three visibility states; every later name aliases one of them, so Hidden and Disabled both equal
 * Collapsed.
 */
namespace Dalrotia.Spotlight.UI.Common.EmbeddedBrowser
{
    public enum BrowserContainerVisibility
    {
        Collapsed,
        Minimized,
        Visible,
        HiddenVisible = Visible,
        PreloadShown = Minimized,
        Hidden = Collapsed,
        Disabled = Collapsed
    }
}
