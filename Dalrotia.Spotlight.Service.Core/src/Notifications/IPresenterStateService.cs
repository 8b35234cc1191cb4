/*
 * Declares ClosedFeed, an Rx observable emitting Unit values that carry no data.
 */
using System;
using System.Reactive;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface IPresenterStateService
    {
        IObservable<Unit> ClosedFeed { get; }
    }
}
