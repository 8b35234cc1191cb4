using System;
using System.ComponentModel;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.Enumerations;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels
{
    /// <summary>
    /// The status bar of a dashboard: the state the status handlers give for the current product
    /// health, with the fix and link buttons of that state. Disposing it stops following the health.
    /// </summary>
    public interface IStatusBarViewModel : INotifyPropertyChanged, IDisposable
    {
        StatusBarStyle Style { get; }

        string Title { get; }

        string SubTitle { get; }

        string ButtonText { get; }

        ICommand ButtonCommand { get; }

        string LinkButtonText { get; }

        ICommand LinkButtonCommand { get; }
    }
}
