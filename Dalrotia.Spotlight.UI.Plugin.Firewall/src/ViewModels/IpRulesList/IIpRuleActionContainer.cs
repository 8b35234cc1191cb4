/*
 * Adds the IP address to the shared rule id and action state.
 */
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList
{
    internal interface IIpRuleActionContainer : IRuleActionContainerBase
    {
        string IpAddress { get; }
    }
}
