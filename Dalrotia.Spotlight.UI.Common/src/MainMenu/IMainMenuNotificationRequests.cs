/*
 * Events raised when a main menu notification is requested or when the menu state changes.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public interface IMainMenuNotificationRequests
    {
        event Action<MainMenuNotificationArgs> ShowNotificationRequested;
        event Action<MenuState> MenuStateChanged;
    }
}
