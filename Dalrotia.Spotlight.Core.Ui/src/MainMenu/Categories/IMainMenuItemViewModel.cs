/*
 * Bindable view model shared by all menu items, exposing name, caption, icon path, default page
 * and badges. Items are comparable to each other, so a list of them can be sorted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface IMainMenuItemViewModel : IViewModel, INotifyPropertyChanged, IComparable<IMainMenuItemViewModel>
    {
        string Name { get; }
        string CaptionText { get; }
        string IconPath { get; }
        IViewModel DefaultPage { get; }
        IEnumerable<IBadgeViewModel> Badges { get; }
    }
}
