/*
 * Primary category view model that adds notification visibility and background task progress to
 * the members every menu item shares, and can be ordered against other items.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Api;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface ICategoryViewModel : IMainMenuItemViewModel, IComparable<IMainMenuItemViewModel>
    {
        bool IsNotificationVisible { get; }
        int BackgroundTaskProgress { get; }
    }
}
