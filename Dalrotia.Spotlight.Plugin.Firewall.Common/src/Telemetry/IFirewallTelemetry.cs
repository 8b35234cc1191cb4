/*
 * Tracking calls for app rule creation, change, removal and clearing; only the creation call also
 * records the Mode.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Telemetry
{
    public interface IFirewallTelemetry
    {
        void TrackAppRuleCreated(string appName, RuleAction action, Mode mode);

        void TrackAppRuleChanged(string appName, RuleAction action);

        void TrackAppRuleRemoved(string appName, RuleAction action);

        void TrackAppRulesCleared();
    }
}
