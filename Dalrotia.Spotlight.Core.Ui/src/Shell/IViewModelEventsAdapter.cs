/*
 * Contract that turns page switches and shutdown into observables. The new page is passed in as a
 * view model, but the old and current pages are passed as plain objects.
 */
namespace Dalrotia.Spotlight.Core.Ui.Shell
{
    using System;
    using System.Reactive;

    using Dalrotia.Spotlight.Core.Ui.Foundation;

    public interface IViewModelEventsAdapter
    {
        IObservable<object> SwitchActivePage(IViewModel newPage, object oldPage);

        IObservable<Unit> Shutdown(object currentPage);
    }
}
