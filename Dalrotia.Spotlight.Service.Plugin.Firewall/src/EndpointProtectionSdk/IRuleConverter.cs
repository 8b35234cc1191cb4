/*
 * Converts SDK app rules to product Rule and SDK IP rules to product IpRule; the SDK IpRule is
 * fully qualified because the alias points at the product type.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using IpRule = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.IpRule;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal interface IRuleConverter
    {
        Rule Convert(FirewallRule rule);
        IpRule Convert(Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.IpRule rule);
    }
}
