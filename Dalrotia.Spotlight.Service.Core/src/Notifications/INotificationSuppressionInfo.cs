/*
 * Declares a check of whether a notification key is suppressed.
 */
namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationSuppressionInfo
    {
        bool IsSuppressed(string notificationKey);
    }
}
