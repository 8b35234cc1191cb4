/*
 * Raises the notice that intruder attacks on the named connection are being blocked while the user
 * stays connected; its only parameter is the connection name.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(IIpNotificationsProvider))]
    internal class IpNotificationsProvider : BaseNotificationProvider, IIpNotificationsProvider
    {
        /// <summary>
        /// Called by the action handler after the user picks stay connected and block.
        /// </summary>
        public void TriggerStayConnectedNotification(string connectionName)
        {
            var trigger = Trigger.Create(
                "firewall_intruder_protection_attacks_blocked",
                new Dictionary<string, string>
                {
                    { "ConnectionName", connectionName }
                });

            RaiseTriggerCreated(trigger);
        }
    }
}
