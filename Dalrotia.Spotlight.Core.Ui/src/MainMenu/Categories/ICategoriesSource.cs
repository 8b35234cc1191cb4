using System;
using DynamicData;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    /// <summary>
    /// Read-only feed of menu categories keyed by name.
    /// </summary>
    internal interface ICategoriesSource<T> : IObservable<IChangeSet<T, string>>
        where T : IMainMenuItemModel
    {
    }
}
