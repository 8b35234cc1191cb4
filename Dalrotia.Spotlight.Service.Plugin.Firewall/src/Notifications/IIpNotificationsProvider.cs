/*
 * Triggers a stay connected notification for a named connection.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    public interface IIpNotificationsProvider
    {
        void TriggerStayConnectedNotification(string connectionName);
    }
}
