/*
 * Turns a rule id and its serialized details text into IpRuleDetails.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal interface IIpRuleDetailsParser
    {
        IpRuleDetails Parse(string ruleId, string details);
    }
}
