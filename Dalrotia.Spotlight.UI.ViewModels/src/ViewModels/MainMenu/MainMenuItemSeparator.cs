/*
 * A separator entry that adds nothing to MainMenuItemPage, so it keeps the same definition-driven
 * properties and state; only its type sets it apart.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    public class MainMenuItemSeparator : MainMenuItemPage
    {
        public MainMenuItemSeparator(
           MenuItemDefinition definition,
           IImagePathProvider imagePathProvider)
               : base(definition, imagePathProvider)
        {
        }
    }
}
