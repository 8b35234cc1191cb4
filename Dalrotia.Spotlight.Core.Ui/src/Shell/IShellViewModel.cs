/*
 * Contract for the shell view model. It raises property change notifications, and its shutdown is
 * offered as an observable of Unit rather than as a blocking call.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using System.ComponentModel;
    using System.Reactive;

    using Dalrotia.Spotlight.Core.Ui.Foundation;

    public interface IShellViewModel : IViewModel, INotifyPropertyChanged
    {
        IObservable<Unit> Shutdown();
    }
}
