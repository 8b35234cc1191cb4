/*
 * Defines the main menu layouts as three distinct values, 0, 1 and 2. Every name after them is an
 * alias for one of those values, so all the named styles reduce to these three behaviours.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    /// <summary>
    /// Whether the left menu shows fixed buttons or slides out.
    /// </summary>
    public enum MainMenuStyle
    {
        LeftButtons,
        LeftSlideOut,
        /// <summary>
        /// Has value 2. Every alias below except Sidebar resolves to it.
        /// </summary>
        ToolsList,
        /// <summary>
        /// Aliases share their target's underlying value, so Sidebar equals LeftButtons and no
        /// comparison or switch can tell them apart.
        /// </summary>
        Sidebar = LeftButtons,
        Full = ToolsList,
        PROTECT = ToolsList,
        Tile = ToolsList,
        TilesInBoard = ToolsList,
        PillMenu = ToolsList,
        HxGlobalMac = ToolsList,
        Developer = ToolsList,
        ListLayoutWithBreadCrumbNavigation = ToolsList,
        MenuV2 = ToolsList,
        MonoProduct = ToolsList,
        Ultron = ToolsList,
        Redino = ToolsList,
        Single = ToolsList,
        ICS = ToolsList,
        PulsatingLines = ToolsList,
        GroupedList = ToolsList,
        ProductWithMainNav = ToolsList,
        Menu = ToolsList,
        TopMenuStyle = ToolsList,
        MainPage = ToolsList,
        FlyoutMenu = ToolsList,
        TopMenuOnly = ToolsList,
        Topmenu = ToolsList,
        Vertical = ToolsList,
        PerformanceMainMenu = ToolsList
    }
}
