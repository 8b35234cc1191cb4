/*
 * Declares an observable that emits a data-less Unit value for each closed-feed signal.
 */
using System;
using System.Reactive;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications
{
    internal interface IInboxStateService
    {
        IObservable<Unit> ClosedFeed { get; }
    }
}
