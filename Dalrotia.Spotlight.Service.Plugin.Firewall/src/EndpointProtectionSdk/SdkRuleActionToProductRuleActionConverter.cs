/*
 * Translates rule actions in both directions between the SDK and the product, with separate
 * mappings for app rules and IP rules.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using ProductRuleAction = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.RuleAction;
using SDKRuleAction = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleAction;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    internal static class SdkRuleActionToProductRuleActionConverter
    {
        /// <summary>
        /// App rules support only Allow, Ask and Block; any other value throws
        /// NotSupportedException.
        /// </summary>
        public static ProductRuleAction Convert(SDKRuleAction ruleAction)
        {
            return ruleAction switch
            {
                SDKRuleAction.Allow => ProductRuleAction.Allow,
                SDKRuleAction.Ask => ProductRuleAction.Ask,
                SDKRuleAction.Block => ProductRuleAction.Block,
                _ => throw new NotSupportedException($"{ruleAction} rule is not supported"),
            };
        }

        /// <summary>
        /// IP rules support Allow, Block and Strict, so Strict exists only on this path.
        /// </summary>
        public static ProductRuleAction Convert(IpRuleAction ruleAction)
        {
            return ruleAction switch
            {
                IpRuleAction.Allow => ProductRuleAction.Allow,
                IpRuleAction.Block => ProductRuleAction.Block,
                IpRuleAction.Strict => ProductRuleAction.Strict,
                _ => throw new NotSupportedException($"{ruleAction} rule is not supported"),
            };
        }

        /// <summary>
        /// Strict has no app rule counterpart, so ToAppRule(Strict) throws NotSupportedException.
        /// </summary>
        public static SDKRuleAction ToAppRule(this ProductRuleAction productRuleAction)
        {
            return productRuleAction switch
            {
                ProductRuleAction.Allow => SDKRuleAction.Allow,
                ProductRuleAction.Block => SDKRuleAction.Block,
                ProductRuleAction.Ask => SDKRuleAction.Ask,
                _ => throw new NotSupportedException($"{productRuleAction} rule is not supported"),
            };
        }

        /// <summary>
        /// Ask has no IP rule counterpart, so ToIpRule(Ask) throws NotSupportedException; callers
        /// must pass only Allow, Block or Strict.
        /// </summary>
        public static IpRuleAction ToIpRule(this ProductRuleAction ruleAction)
        {
            return ruleAction switch
            {
                ProductRuleAction.Allow => IpRuleAction.Allow,
                ProductRuleAction.Block => IpRuleAction.Block,
                ProductRuleAction.Strict => IpRuleAction.Strict,
                _ => throw new NotSupportedException($"{ruleAction} rule is not supported")
            };
        }
    }
}
