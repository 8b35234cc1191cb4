/*
 * Triggers notifications that an application was allowed or blocked, given its AppInfo.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    public interface IAppRulesNotificationProvider
    {
        void TriggerAppAllowedNotification(AppInfo appInfo);
        void TriggerAppBlockedNotification(AppInfo appInfo);
    }
}
