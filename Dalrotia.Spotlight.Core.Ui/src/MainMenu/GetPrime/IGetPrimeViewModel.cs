using System;
using System.ComponentModel;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    internal interface IGetPrimeViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        Mode Mode { get; }

        bool IsVisible { get; }

        Appearance Appearance { get; }

        ColorScheme ColorScheme { get; }

        ICommand GetPrimeCommand { get; }
    }
}
