/*
 * Declares a VPN notifier that is initialized, shows notifications built from JSON, handles
 * actions and closes by notification id, and raises received triggers.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Common
{
    public interface IVpnNotifier
    {
        /// <summary>
        /// Carries a TriggerEventArgs payload to subscribers.
        /// </summary>
        event EventHandler<TriggerEventArgs> NotificationReceived;

        void Initialize();

        void ShowNotification(JObject notificationObject);

        void PerformAction(string spotlightNotificationId, string actionId, string actionParam = null);

        void OnClosed(string spotlightNotificationId);
    }
}
