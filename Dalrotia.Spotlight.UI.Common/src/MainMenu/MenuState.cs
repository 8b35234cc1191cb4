/*
 * Three menu layouts, Normal 0, Small 1 and Collapsed 2; every other name aliases one of them,
 * most of them Normal.
 */
namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public enum MenuState
    {
        Normal,
        Small,
        Collapsed,
        Extended = Normal,
        Passive = Normal,
        Focused = Small,
        InFlow = Small,
        Scan = Small,
        Overlay = Collapsed,
        PRIVACY_SHREDDER = Normal,
        ShowAllMenus = Normal,
        MenuHidden = Collapsed,
        Searchable = Normal,
        Default = Normal,
        Dashboard = Normal
    }
}
