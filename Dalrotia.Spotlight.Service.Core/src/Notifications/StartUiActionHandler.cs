/*
 * Registers with DryIoc's export attribute as a notification action handler whose whole
 * contribution is a fixed table from notification command strings to main-window command-line
 * arguments. Both the constructor's dependencies and the use of the table belong to
 * StartUiActionHandlerBase. The base class calls GetCommandMappings to get the pairs, and builds
 * its lookup from them. Supporting a new notification button therefore means adding one tuple
 * here, not adding a new handler type.
 */
using System.Collections.Generic;

using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;

using DryIocAttributes;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    /// <summary>
    /// Maps notification button commands to main window command-line actions.
    /// </summary>
    [ExportEx(typeof(INotificationActionHandler))]
    public class StartUiActionHandler : StartUiActionHandlerBase
    {
        /// <summary>
        /// Passes both dependencies to the base constructor unchanged and keeps no state of its
        /// own. Any use of the impersonation service or of the parameters-provider factory
        /// therefore happens in StartUiActionHandlerBase.
        /// </summary>
        public StartUiActionHandler(IImpersonate impersonate, IFactory<NotificationAction, INotificationActionParametersProvider> parametersProviderFactory) 
            : base(impersonate, parametersProviderFactory)
        {
        }

        /// <summary>
        /// Keys are the command strings from notification actions and must be unique, or building
        /// the lookup in the base class throws on first use. Where given, the middle string is
        /// passed with the action id; the boolean is passed unchanged to CommandLineArgument.
        /// </summary>
        protected override IEnumerable<(string command, CommandLineArgument commandlineArgument)> GetCommandMappings()
        {
            // Each call builds a new array of 21 pairs. Keys must match the notification's command
            // text exactly as written, including the one PascalCase key among the snake_case ones.
            // Several keys share an action id and differ only in the middle string. For example,
            // "show_plans_prime" and "VpnUpgradeTraffic" both give ShowPlans, with "get_prime" and
            // "vpn_traffic" respectively. A new plans or settings button can therefore reuse an
            // existing id with a new middle string.
            return new[]
            {
                ("start_smartscan", new CommandLineArgument(CommandLineActionId.StartSmartScan, false)),
                ("show_plans_prime", new CommandLineArgument(CommandLineActionId.ShowPlans, "get_prime", true)),
                ("show_plans_antivirus", new CommandLineArgument(CommandLineActionId.ShowPlans, "get_antivirus", true)),
                ("show_plans_avpro", new CommandLineArgument(CommandLineActionId.ShowPlans, "avpro", true)),
                ("show_trial", new CommandLineArgument(CommandLineActionId.ShowTrial, true)),
                ("review_background_scan", new CommandLineArgument(CommandLineActionId.ShowBackgroundScanResults, false)),
                ("VpnUpgradeTraffic", new CommandLineArgument(CommandLineActionId.ShowPlans, "vpn_traffic", true)),
                ("open_quarantine", new CommandLineArgument(CommandLineActionId.OpenQuarantine, false)),
                ("show_settings_advanced", new CommandLineArgument(CommandLineActionId.ShowSettings, "ProtectionOptionsAdvanced", false)),
                ("show_settings_webprotection", new CommandLineArgument(CommandLineActionId.ShowSettings, "WebProtection", false)),
                ("show_settings_rtp", new CommandLineArgument(CommandLineActionId.ShowSettings, "Rtp", false)),
                ("show_settings_virus_scan", new CommandLineArgument(CommandLineActionId.ShowSettings, "VirusScan", false)),
                ("start_software_updater_scan", new CommandLineArgument(CommandLineActionId.StartSoftwareUpdaterScan, false)),
                ("start_optimizer_scan", new CommandLineArgument(CommandLineActionId.StartOptimizerScan, false)),
                ("show_firewall_rules", new CommandLineArgument(CommandLineActionId.ShowFirewallRules, false)),
                ("show_firewall_rule_details", new CommandLineArgument(CommandLineActionId.ShowFirewallRuleDetails, true)),
                ("show_firewall_add_rule_dialog", new CommandLineArgument(CommandLineActionId.ShowFirewallAddRuleDialog, true)),
                ("show_firewall_ip_rule_details", new CommandLineArgument(CommandLineActionId.ShowFirewallIpRuleDetails, true)),
                ("show_firewall_add_ip_rule_dialog", new CommandLineArgument(CommandLineActionId.ShowFirewallAddIpRuleDialog, true)),
                ("activate_identityassistant", new CommandLineArgument(CommandLineActionId.ActivateIdentityAssistant, true)),
                ("preload_ui", new CommandLineArgument(CommandLineActionId.StartHidden, false))
            };
        }
    }
}
