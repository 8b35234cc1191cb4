/*
 * Main menu model that adds setting a MenuState to the notification methods.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public interface IMainMenuModel : IMainMenuNotification
    {
        void SetMenuState(MenuState menuState);
    }
}
