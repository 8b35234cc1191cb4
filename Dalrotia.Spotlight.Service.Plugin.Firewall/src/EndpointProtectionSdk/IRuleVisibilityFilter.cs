/*
 * Decides whether a product Rule should be shown.
 */
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal interface IRuleVisibilityFilter
    {
        bool IsVisible(Rule rule);
    }
}
