/*
 * Icon view model holding only the notification type it was created with; the notification view
 * models create a new one on each Icon read.
 */
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.Enumerations;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public sealed class NotificationTypeIcon : IIconViewModel
    {
        public NotificationType NotificationType { get; }

        public NotificationTypeIcon(NotificationType type)
        {
            NotificationType = type;
        }
    }
}
