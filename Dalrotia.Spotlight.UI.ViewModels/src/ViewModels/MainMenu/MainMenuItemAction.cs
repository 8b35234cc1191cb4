/*
 * A menu page item that adds an assignable ActionCommand; the constructor passes the definition
 * and image path provider straight to MainMenuItemPage.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu
{
    public class MainMenuItemAction : MainMenuItemPage
    {
		
		public MainMenuItemAction(MenuItemDefinition definition, IImagePathProvider imagePathProvider) 
            :  base(definition, imagePathProvider)
		{
		}        
	    
		public ICommand ActionCommand { get; set; }
	
    }
    
}
