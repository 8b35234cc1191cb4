/*
 * Publishes StatusType both as an event and as an observable feed, and returns the current status
 * on request.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Events;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IStatusService
    {
        event EventHandler<EventArgs<StatusType>> StatusChanged;

        IObservable<StatusType> StatusFeed { get; }

        StatusType GetStatus();
    }
}
