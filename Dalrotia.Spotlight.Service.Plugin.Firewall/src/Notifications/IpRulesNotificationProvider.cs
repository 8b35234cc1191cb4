/*
 * Turns the firewall's IntruderProtectionAlert event into notification triggers and tracks those
 * not yet shown. Each alert records the network's attack time and picks a trigger name from that
 * network's saved state. Created triggers stay in _pendingTriggers until OnReady removes them or
 * CancelPendingTriggers withdraws them for a network; _lockObj guards the list and the settings
 * update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(IIpRulesTriggerStorage))]
    internal class IpRulesNotificationProvider : BaseNotificationProvider, IIpRulesTriggerStorage
    {
        private readonly IIpNetworkSettingsStorage _networkSettingsStorage;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IpRulesNotificationProvider>(Component.Plugin);

        private readonly object _lockObj = new object();
        private readonly List<Trigger> _pendingTriggers = new List<Trigger>();

        public IpRulesNotificationProvider(IFirewall firewall, IIpNetworkSettingsStorage networkSettingsStorage, IClock clock)
        {
            _networkSettingsStorage = networkSettingsStorage;
            _clock = clock;
            firewall.IntruderProtectionAlert += OnIntruderProtectionAlert;
        }

        public void CancelPendingTriggers(Guid networkId)
        {
            _logger.Debug("Cancelling pending triggers for network {Network}", networkId);

            List<Trigger> cancelledTriggers;
            lock (_lockObj)
            {
                // Matching compares strings, so the id is formatted with "B" exactly as when the
                // trigger was created; another format would find nothing.
                cancelledTriggers = _pendingTriggers.Where(trigger => trigger.Parameters["NetworkId"] == networkId.ToString("B"))
                    .ToList();

                foreach (var trigger in cancelledTriggers)
                    _pendingTriggers.Remove(trigger);
            }

            cancelledTriggers.ForEach(RaiseTriggerCancelled);
        }

        public override void OnReady(Trigger trigger)
        {
            lock (_lockObj)
            {
                _pendingTriggers.Remove(trigger);
            }
        }

        private void OnIntruderProtectionAlert(object sender, IpRuleEventArgs args)
        {
            _logger.Debug("Intruder protection alert. RuleId: {RuleId}. Time: {Time}",
                args.Rule.Id, args.Rule.LastModified);

            var networkId = Guid.ParseExact(args.RuleDetails.NetworkId, "B");
            Maybe<string> maybeTriggerName;

            // The lock makes reading, deciding and saving one step, so two alerts for the same
            // network cannot both act on the same old LastAttackDate.
            lock (_lockObj)
            {
                var networkSettings = GetOrCreateNetworkSettings(networkId);
                // The name is chosen before LastAttackDate is overwritten, so the one-hour check
                // compares against the previous attack.
                maybeTriggerName = GetTriggerName(networkSettings);
                // The attack time is recorded even when the notification is hidden, so an alert
                // just after the hide period can still count as a repeat.
                networkSettings.LastAttackDate = _clock.UtcNow;
                _networkSettingsStorage.Upsert(networkSettings);
            }

            _logger.Debug("Created {TriggerName} trigger", maybeTriggerName.ValueOr("none"));

            maybeTriggerName.MatchSome(triggerName =>
            {
                var trigger = Trigger.Create(triggerName,
                    new Dictionary<string, string>
                    {
                        { "Id", args.Rule.Id },
                        { "IpAddress",  args.Rule.IpAddress },
                        { "NetworkId", networkId.ToString("B") },
                        { "ConnectionName", args.RuleDetails.NetworkName}
                    });
                // Added to the pending list before being raised, so a cancel for this network
                // arriving after the raise can find it.
                lock (_lockObj)
                {
                    _pendingTriggers.Add(trigger);
                }

                RaiseTriggerCreated(trigger);
            });
        }

        private Maybe<string> GetTriggerName(IpNetworkSettings networkSettings)
        {
            // Suppressed while HideNotificationUntil is now or later, including the exact end
            // instant.
            if (networkSettings.HideNotificationUntil.HasValue(val => val >= _clock.UtcNow))
                return Maybe.None;

            // Example: previous attack at 10:00 and a new one at 10:45 is within one hour, so the
            // multiple-detection trigger is used; at 11:30, or with no recorded attack, the plain
            // alert is used.
            return networkSettings.LastAttackDate.HasValue(val => _clock.UtcNow - val <= TimeSpan.FromHours(1))
                ? "firewall_intruder_protection_multiple_detection_alert"
                : "firewall_intruder_protection_alert";
        }

        private IpNetworkSettings GetOrCreateNetworkSettings(Guid networkId)
            => _networkSettingsStorage.Get(networkId).ValueOr(new IpNetworkSettings(networkId));
    }
}
