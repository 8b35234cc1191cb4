/*
 * Declares a notification provider contract: it raises Created and Canceled for triggers and
 * receives ready, closed and cancelled callbacks.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Interface.Notifications
{
    public interface INotificationProvider
    {
        event EventHandler<TriggerEventArgs> Created;
        event EventHandler<TriggerEventArgs> Canceled;

        void OnReady(Trigger trigger);
        void OnClosed(Trigger trigger);
        void OnCancelled(Trigger trigger);
    }
}
