/*
 * Turns firewall application decisions into notification triggers. Allowed and blocked apps come
 * in through the two public trigger methods, while temporary blocks arrive from the firewall's
 * AppInspected event, which the constructor subscribes to. Every trigger carries the app's inspect
 * id, name, path and trust level as string parameters. The temporary-block trigger also adds the
 * Updated value and the current auto-allow setting before it is raised through the base provider.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(IAppRulesNotificationProvider))]
    internal sealed class AppRulesNotificationProvider : BaseNotificationProvider, IAppRulesNotificationProvider
    {
        private readonly IFirewall _firewall;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<AppRulesNotificationProvider>(Component.Plugin);

        public AppRulesNotificationProvider(IFirewall firewall)
        {
            _firewall = firewall;
            // Subscribing here means temporary-block triggers can be raised as soon as this
            // instance is constructed.
            _firewall.AppInspected += OnAppInspected;
        }

        public void TriggerAppAllowedNotification(AppInfo appInfo)
        {
            _logger.Debug("Allowed app {Path} with InspectId {Id}", appInfo.Path, appInfo.InspectId);
            TriggerRuleActionChangedNotification("firewall_app_allowed", appInfo);
        }

        public void TriggerAppBlockedNotification(AppInfo appInfo)
        {
            _logger.Debug("Blocked app {Path} with InspectId {Id}", appInfo.Path, appInfo.InspectId);
            TriggerRuleActionChangedNotification("firewall_app_blocked", appInfo);
        }

        /// <summary>
        /// Shared by the allowed and blocked paths so both triggers carry the same four parameters;
        /// only the trigger name differs.
        /// </summary>
        private void TriggerRuleActionChangedNotification(string triggerName, AppInfo appInfo)
        {
            var trigger = Trigger.Create(triggerName, new Dictionary<string, string>
            {
                {"Id", appInfo.InspectId.ToString() },
                {"Name", appInfo.Name },
                {"Path", appInfo.Path },
                {"TrustLevel" , appInfo.TrustLevel.ToString() }
            });
            RaiseTriggerCreated(trigger);
        }

        private void OnAppInspected(object sender, AppRuleEventArgs args)
        {
            // When the firewall settings are not available the parameter is sent as "N/A" rather
            // than being left out, so the trigger always has the same set of keys.
            var autoAllowTrustedApps = _firewall.GetSettings()
                                                .MatchOrDefault(settings => settings.AutoAllowTrustedApps.ToString(), "N/A");

            _logger.Debug("App temporarily blocked : {Path}, Inspect id : {Id}, Updated : {Updated}", args.AppRuleInfo.Path,
                args.AppRuleInfo.InspectId, args.AppRuleInfo.Updated);

            var trigger = Trigger.Create(
                "firewall_app_temporarily_blocked",
                new Dictionary<string, string>
            {
                {"Id", args.AppRuleInfo.InspectId.ToString() },
                {"Name", args.AppRuleInfo.Name },
                {"Path", args.AppRuleInfo.Path },
                {"Updated", args.AppRuleInfo.Updated.ToString() },
                {"TrustLevel" , args.AppRuleInfo.TrustLevel.ToString() },
                {"AutoAllowTrustedApps", autoAllowTrustedApps }
            });

            RaiseTriggerCreated(trigger);
        }
    }
}
