/*
 * Menu states, from collapsed through small to normal.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    public enum MenuState
    {
        Collapsed,
        Small,
        Normal
    }
}
