/*
 * Declares the in-product message hub. It raises Updated with update details and Canceled without
 * data, and lists current messages. It also runs an action on a message and accepts shown, closed
 * and cancelled reports. A shown report can suppress telemetry, and a closed report carries a
 * CloseReason.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationCenter
    {
        event EventHandler<NotificationUpdateEventArgs> Updated;

        event EventHandler Canceled;

        IEnumerable<InProductMessage> GetInProductMessages();

        void Execute(InProductMessage message, NotificationAction action);

        void HandleShown(InProductMessage message, bool suppressTelemetry);

        void HandleClosed(InProductMessage message, CloseReason reason);

        void HandleCancelled(InProductMessage message);
    }
}
