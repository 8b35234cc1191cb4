/*
 * A start-stoppable manager, through IAsyncStartStoppable, that passes received notifications on
 * through the NotificationReceived event.
 */
using Dalrotia.Spotlight.Common.Interface.Management;
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications
{
    public interface IAcnsConnectionManager : IAsyncStartStoppable
    {
        event EventHandler<AcnsMessageReceivedEventArgs> NotificationReceived;
    }
}
