/*
 * Declares a CanHandle test and a Handle call for a trigger and notification action pair.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationActionHandler
    {
        bool CanHandle(Trigger trigger, NotificationAction action);

        void Handle(Trigger trigger, NotificationAction action);
    }
}
