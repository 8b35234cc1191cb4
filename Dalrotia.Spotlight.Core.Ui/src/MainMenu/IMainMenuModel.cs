/*
 * Main menu model holding the reactive menu state and the sources of primary and secondary
 * category models; it can freeze the state and must be disposed.
 */
using System;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    internal interface IMainMenuModel : IMenuStateController, IDisposable
    {
        IReactiveProperty<MenuState> StateProperty { get; }
        ICategoriesSource<ICategoryModel> PrimaryCategories { get; }
        ICategoriesSource<ISecondaryCategoryModel> SecondaryCategories { get; }
    }
}
