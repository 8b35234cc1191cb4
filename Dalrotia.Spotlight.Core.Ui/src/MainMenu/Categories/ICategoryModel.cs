/*
 * Primary category model that adds reactive notification state and an integer progress value.
 */
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface ICategoryModel : IMainMenuItemModel
    {
        IReactiveProperty<bool> IsNotificationOnProperty { get; }
        IReactiveProperty<int> ProgressProperty { get; }
    }
}
