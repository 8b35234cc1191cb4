/*
 * Turns a rule id and its serialized details text into RuleDetails.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal interface IRuleDetailsParser
    {
        RuleDetails Parse(string ruleId, string details);
    }
}
