/*
 * Records firewall app rule events through the injected ITelemetry. Each method runs one fluent
 * chain that names the event, attaches properties and ends with Send. Rule actions pass through
 * GetTelemetryRuleAction, so Permit, Block and BlockOnce go out as lowercase words. The class is
 * internal and exported to DryIoc as IFirewallTelemetry, so callers reach it through that
 * interface.
 */
using System;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Telemetry
{
    [ExportEx(typeof(IFirewallTelemetry))]
    internal class FirewallTelemetry : IFirewallTelemetry
    {
        private readonly ITelemetry _telemetry;

        public FirewallTelemetry(ITelemetry telemetry)
        {
            _telemetry = telemetry;
        }

        public void TrackAppRuleCreated(string appName, RuleAction action, Mode mode)
        {
            // Mode is sent as mode.ToString(), so InApp stays "InApp", unlike the lowercase rule
            // actions.
            _telemetry.CreateEvent("Spotlight Firewall App Rule Created")
                .WithProperty("App Name", appName)
                .WithProperty("Rule Type", GetTelemetryRuleAction(action))
                .WithProperty("Mode", mode.ToString())
                .Send();
        }

        public void TrackAppRuleChanged(string appName, RuleAction action)
        {
            _telemetry.CreateEvent("Spotlight Firewall App Rule Changed")
                .WithProperty("App Name", appName)
                .WithProperty("Rule Type", GetTelemetryRuleAction(action))
                .Send();
        }

        public void TrackAppRuleRemoved(string appName, RuleAction action)
        {
            _telemetry.CreateEvent("Spotlight Firewall App Rule Removed")
                .WithProperty("App Name", appName)
                .WithProperty("Rule Type", GetTelemetryRuleAction(action))
                .Send();
        }

        public void TrackAppRulesCleared()
        {
            _telemetry.CreateEvent("Spotlight Firewall App Rules Cleared")
                .Send();
        }

        /// <summary>
        /// Because Allow equals Permit, both give "allow"; Ask, Auto and Strict give "Ask", "Auto"
        /// and "Strict", and an undefined value such as 9 gives "9".
        /// </summary>
        private static string GetTelemetryRuleAction(RuleAction action)
        {
            switch (action)
            {
                case RuleAction.Permit:
                    return "allow";
                case RuleAction.Block:
                    return "block";
                case RuleAction.BlockOnce:
                    return "block once";
                default:
                    return action.ToString();
            }
        }
    }
}
