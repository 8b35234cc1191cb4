/*
 * Hides rules that allow applications installed under the product's own folder.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    [ExportEx(typeof(IRuleVisibilityFilter))]
    internal class RuleVisibilityFilter : IRuleVisibilityFilter
    {
        public bool IsVisible(Rule rule)
        {
            return !IsAllowedDalrotiaApp(rule);
        }

        private static bool IsAllowedDalrotiaApp(Rule rule)
        {
            // Both conditions must hold, so Block or Ask rules for product apps, and Allow rules
            // for other paths, stay visible.
            return rule.RuleAction == RuleAction.Allow && rule.AppPath.IsSubPathOf(ProductDefinitions.ProductFolder);
        }
    }
}
