/*
 * Turns the buttons pressed on application-rule notifications into firewall verdicts. CanHandle
 * accepts an action only when its command is one of three known names and it carries an Id
 * parameter. Handle maps that command to a RuleAction and passes it to ApplyActionForRule.
 * ApplyActionForRule reads the Id, Name, Path and TrustLevel parameters, records telemetry and
 * answers the pending inspection through the firewall. When the firewall accepts the answer,
 * TriggerRuleAddedConfirmation decides whether a follow-up allowed or blocked notification is
 * raised.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    /// <summary>
    /// This class contains and handles the actions of the notifications regarding the application rules.
    /// </summary>
    [ExportEx(typeof(INotificationActionHandler))]
    internal sealed class AppRulesNotificationActionHandler : INotificationActionHandler
    {
        private readonly IFirewall _firewall;
        private readonly IAppRulesNotificationProvider _appRulesNotificationProvider;
        private readonly IProductFeatureSet _productFeatureSet;
        private readonly IFirewallTelemetry _telemetry;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AppRulesNotificationActionHandler>(Component.ServiceFirewall);

        /// <summary>
        /// Maps each command name to an extra check, so CanHandle needs both a key match and a
        /// passing predicate. The default string comparer is used, so key matching is
        /// case-sensitive. Every entry requires only the Id parameter, so an action without Name,
        /// Path or TrustLevel still passes here and throws later in ApplyActionForRule.
        /// </summary>
        private readonly Dictionary<string, Predicate<NotificationAction>> _allowedActions = new Dictionary<string, Predicate<NotificationAction>>
        {
            {"allow_app", x => x.GetParameter("Id").HasValue()},
            {"block_app", x => x.GetParameter("Id").HasValue()},
            {"block_app_once", x => x.GetParameter("Id").HasValue()},
        };

        public AppRulesNotificationActionHandler(IFirewall firewall, IAppRulesNotificationProvider appRulesNotificationProvider,
                                                 IProductFeatureSet productFeatureSet, IFirewallTelemetry telemetry)
        {
            _firewall = firewall;
            _appRulesNotificationProvider = appRulesNotificationProvider;
            _productFeatureSet = productFeatureSet;
            _telemetry = telemetry;
        }

        /// <summary>
        /// Handle an action returned from an application rule notification
        /// </summary>
        /// <param name="trigger">notification's trigger</param>
        /// <param name="action">action's id</param>
        public void Handle(Trigger trigger, NotificationAction action)
        {
            // Handle does not call CanHandle itself. The switch repeats the same three command
            // names, and any other command is only logged, with no exception.
            switch (action.Command)
            {
                case "allow_app":
                    ApplyActionForRule(action, RuleAction.Allow);
                    break;

                case "block_app":
                    ApplyActionForRule(action, RuleAction.Block);
                    break;

                case "block_app_once":
                    ApplyActionForRule(action, RuleAction.BlockOnce);
                    break;
                default:
                    _logger.Error("Invalid command : {Command}", action.Command);
                    break;
            }
        }

        /// <summary>
        /// Verifies if the given action is handled by the current class instance
        /// </summary>
        /// <param name="trigger">notification's trigger</param>
        /// <param name="action">action's identifier</param>
        /// <returns>a bool indicating if the action can be handled</returns>
        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // A null Command makes Dictionary.TryGetValue throw ArgumentNullException rather than
            // return false.
            return (_allowedActions.TryGetValue(action.Command, out var canHandle) && canHandle(action));
        }

        private void ApplyActionForRule(NotificationAction action, RuleAction ruleAction)
        {
            // Id, Name, Path and TrustLevel must all be present. A missing one throws
            // ArgumentException out of Handle before anything is tracked or applied.
            string id = action.GetParameter("Id").ValueOrThrow(() => new ArgumentException("No app rule id parameter specified"));
            string name = action.GetParameter("Name").ValueOrThrow(() => new ArgumentException("No app rule name parameter specified"));
            string path = action.GetParameter("Path").ValueOrThrow(() => new ArgumentException("No app rule path parameter specified"));
            // A trust level that is present but cannot be parsed does not fail: it falls back to
            // TrustLevel.Unknown. Enum.TryParse also accepts numeric text, so a value such as "7"
            // parses even when it matches no named member.
            TrustLevel trustLevel = Enum.TryParse<TrustLevel>(action.GetParameter("TrustLevel")
                                                                 .ValueOrThrow(() => new ArgumentException("No app trust level parameter specified")), out var trust)
                                        ? trust
                                        : TrustLevel.Unknown;

            // The inspection id arrives as text. "42" becomes inspectId 42, while "abc" is logged
            // and the action is dropped, with no telemetry and no firewall call.
            if (!int.TryParse(id, out var inspectId))
            {
                _logger.Error("Invalid inspectId {Id} for applying rule action", id);
                return;
            }

            // Telemetry is recorded before the firewall answer, so a rule creation is counted even
            // when ApplyInspectAnswer then returns false.
            _telemetry.TrackAppRuleCreated(name, ruleAction, Mode.InApp);

            // A false result ends the method here, so no confirmation notification is raised for
            // an answer the firewall did not accept.
            if (!_firewall.ApplyInspectAnswer(inspectId, ruleAction))
            {
                _logger.Warning("Failed to apply action {Action} to app with inspectId {Id}", ruleAction, inspectId);
                return;
            }

            _logger.Debug("Applied {Action} action to app with inspectId {Id}", ruleAction, inspectId);

            TriggerRuleAddedConfirmation(ruleAction, new AppInfo(inspectId, name, path, false, trustLevel));
        }

        private void TriggerRuleAddedConfirmation(RuleAction ruleAction, AppInfo appInfo)
        {
            // Block always raises a blocked notification. Allow raises one only when the
            // FirewallAppAllowedNotification feature is reported as on. BlockOnce raises none, and
            // any other value is logged as an error.
            switch (ruleAction)
            {
                case RuleAction.Allow:
                    // GetValueOrDefault turns an absent answer into false, so the allowed
                    // notification is skipped unless the feature set reports the feature as
                    // present.
                    if (!_productFeatureSet.Contains("FirewallAppAllowedNotification").GetValueOrDefault())
                    {
                        break;
                    }

                    _appRulesNotificationProvider.TriggerAppAllowedNotification(appInfo);
                    break;

                case RuleAction.Block:
                    _appRulesNotificationProvider.TriggerAppBlockedNotification(appInfo);
                    break;

                case RuleAction.BlockOnce:
                    break;

                default:
                    _logger.Error("Invalid rule action : {Action}", ruleAction);
                    break;
            }
        }
    }
}
