/*
 * Handles the user's response to a repeated intruder-detection notification. CanHandle accepts
 * only the two commands in _allowedActions. Handle reads the connection name and network id from
 * the action, then either marks the network as trusted or hides further alerts for a day and shows
 * a stay-connected notice. After either choice it cancels any intruder triggers still pending for
 * that network through the trigger storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    [ExportEx(typeof(INotificationActionHandler))]
    internal class IntruderProtectionMultipleDetectionActionHandler : INotificationActionHandler
    {
        private readonly IIpNetworkSettingsStorage _networkSettingsStorage;
        private readonly IFirewallNetworkManager _firewallNetworkManager;
        private readonly IIpNotificationsProvider _ipNotificationsProvider;
        private readonly IIpRulesTriggerStorage _ipRulesTriggerStorage;
        private readonly IClock _clock;

        private readonly HashSet<string> _allowedActions = new HashSet<string>
        {
            "trust_network",
            "stay_connected_and_block"
        };

        public IntruderProtectionMultipleDetectionActionHandler(
            IIpNetworkSettingsStorage networkSettingsStorage,
            IFirewallNetworkManager firewallNetworkManager,
            IIpNotificationsProvider ipNotificationsProvider,
            IIpRulesTriggerStorage ipRulesTriggerStorage,
            IClock clock)
        {
            _networkSettingsStorage = networkSettingsStorage;
            _firewallNetworkManager = firewallNetworkManager;
            _ipNotificationsProvider = ipNotificationsProvider;
            _ipRulesTriggerStorage = ipRulesTriggerStorage;
            _clock = clock;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
             => _allowedActions.Contains(action.Command);

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // Both parameters are required for either command; a missing one throws
            // ArgumentException before anything is changed.
            var connectionName = action.GetParameter("ConnectionName")
                                       .ValueOrThrow(() => new ArgumentException("No network connection name parameter specified"));

            // NetworkId must be in the braced "B" format, matching how IpRulesNotificationProvider
            // writes it; any other format makes ParseExact throw.
            var networkId = Guid.ParseExact(action.GetParameter("NetworkId")
                                                  .ValueOrThrow(() => new ArgumentException("No network id parameter specified")), "B");

            switch (action.Command)
            {
                case "trust_network":
                    _firewallNetworkManager.SetNetworkCategory(networkId, NetworkCategory.Trusted);
                    break;
                case "stay_connected_and_block":
                    // Hides alerts for 24 hours from now: a choice made at 09:00 UTC keeps alerts
                    // for this network silent until 09:00 UTC the next day.
                    UpdateNetworkSettings(networkId, hideNotificationUntil: _clock.UtcNow + TimeSpan.FromDays(1));
                    _ipNotificationsProvider.TriggerStayConnectedNotification(connectionName);
                    break;
                default:
                    throw new NotSupportedException($"{action.Command} is not supported");
            }

            // Reached only after a known command, because the default case throws before pending
            // triggers are touched.
            _ipRulesTriggerStorage.CancelPendingTriggers(networkId);
        }

        private void UpdateNetworkSettings(Guid networkId, DateTime hideNotificationUntil)
        {
            var settings = _networkSettingsStorage.Get(networkId).ValueOr(new IpNetworkSettings(networkId));

            settings.HideNotificationUntil = hideNotificationUntil;

            _networkSettingsStorage.Upsert(settings);
        }
    }
}
