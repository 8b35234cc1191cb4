/*
 * Decides whether a notification for a trigger name and domain pair should be suppressed.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.WebProtection
{
    internal interface INotificationThrottle
    {
        bool ShouldBeThrottled(string triggerName, string domain);
    }
}
