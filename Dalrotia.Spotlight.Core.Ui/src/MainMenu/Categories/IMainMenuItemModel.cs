/*
 * Data every menu item model carries: a name, badge flags and a relative order value.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface IMainMenuItemModel
    {
        string Name { get; }
        CategoryBadge Badge { get; }
        int RelativeOrder { get; }
    }
}
