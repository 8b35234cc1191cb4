/*
 * Requests a main menu notification, targeted either by a view key type or by a Category.
 */
using System;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;

namespace Dalrotia.Spotlight.UI.Common.MainMenu
{
    public interface IMainMenuNotification
    {
        void ShowNotification(Type viewKey);

        void ShowNotification(Category category);
    }
}
