/*
 * Relays main-menu requests from callers to subscribers as plain events. Notification requests
 * carry either a view type or a category, and menu states pass through unchanged. Nothing is
 * stored, so a request raised while no handler is attached is lost.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    [ExportEx(typeof(IMainMenuModel), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IMainMenuNotification), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IMainMenuNotificationRequests), IfAlreadyExported.AppendNotKeyed)]
    public class MainMenuModel : IMainMenuModel, IMainMenuNotification, IMainMenuNotificationRequests
    {
        public event Action<MainMenuNotificationArgs> ShowNotificationRequested;
        public event Action<MenuState> MenuStateChanged;

        public void ShowNotification(Type viewKey)
        {
            ShowNotificationRequested?.Invoke(new MainMenuNotificationArgs(viewKey));
        }

        public void ShowNotification(Category category)
        {
            ShowNotificationRequested?.Invoke(new MainMenuNotificationArgs(category));
        }

        public void SetMenuState(MenuState menuState)
        {
            MenuStateChanged?.Invoke(menuState);
        }
    }

    /// <summary>
    /// Only one of the two properties is set, depending on which constructor was used, and the
    /// other keeps its default value, so handlers must check which one is present.
    /// </summary>
    public sealed class MainMenuNotificationArgs : System.EventArgs
    {
        public MainMenuNotificationArgs(Type categoryType)
        {

            CategoryType = categoryType;
        }

        public MainMenuNotificationArgs(Category category)
        {
            Category = category;
        }

        public Type CategoryType { get; }
        public Category Category { get; }
    }
}
