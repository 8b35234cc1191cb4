/*
 * Internal view model that exposes a sequence of tile view models. It implements IDisposable, so
 * whoever owns it should dispose it when done.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Dalrotia.Spotlight.Core.Ui.Foundation;

    internal interface ITilesViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        IEnumerable<ITileViewModel> Tiles { get; }
    }
}
