using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    /// <summary>
    /// Builds the main menu items from the product's menu definition.
    /// </summary>
    public interface IMenuItemFactory
    {
        event Action<Category> SelectedItemChanged, HoveredItemChanged;

        IEnumerable<IMainMenuItem> Items { get; }
    }

    /// <summary>
    /// Changes a menu item definition before its item is built.
    /// </summary>
    public interface IMenuItemDefinitionTransformer
    {
        MenuItemDefinition Transform(MenuItemDefinition menuItem);
    }
}
