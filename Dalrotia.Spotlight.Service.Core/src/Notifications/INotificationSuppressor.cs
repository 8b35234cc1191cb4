/*
 * Declares suppression of a notification identified by its key.
 */
namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationSuppressor
    {
        void Suppress(string notificationKey);
    }
}
