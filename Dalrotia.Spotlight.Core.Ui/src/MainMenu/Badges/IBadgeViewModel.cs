/*
 * Disposable, bindable view model for one badge, holding its display text and its flag value.
 */
using System;
using System.ComponentModel;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Badges
{
    internal interface IBadgeViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        string Text { get; }
        CategoryBadge Badge { get; }
    }
}
