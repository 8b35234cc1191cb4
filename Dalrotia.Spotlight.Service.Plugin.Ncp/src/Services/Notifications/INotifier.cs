/*
 * Declares an event that carries TriggerEventArgs when a notification is received.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications
{
    internal interface INotifier
    {
        event EventHandler<TriggerEventArgs> NotificationReceived;
    }
}
