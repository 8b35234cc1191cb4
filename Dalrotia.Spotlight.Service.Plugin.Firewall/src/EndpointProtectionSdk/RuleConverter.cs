/*
 * Converts SDK firewall rules into product rules, using the static action and trust level
 * converters and an injected clock as a fallback time source.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using DryIocAttributes;
using SDKRule = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallRule;
using SDKIpRule = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.IpRule;
using SDKRuleApplicationCategory = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleApplicationCategory;
using IpRule = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.IpRule;
using Rule = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.Rule;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    [ExportEx(typeof(IRuleConverter))]
    internal class RuleConverter : IRuleConverter
    {
        private readonly IClock _clock;

        public RuleConverter(IClock clock)
        {
            _clock = clock;
        }

        public Rule Convert(SDKRule rule)
        {
            // An action other than Allow, Ask or Block makes
            // SdkRuleActionToProductRuleActionConverter throw NotSupportedException, which
            // propagates to the caller.
            return new Rule(rule.RuleId, SdkRuleActionToProductRuleActionConverter.Convert(rule.Action), rule.Description, rule.Path,
                FirewallTrustLevelToProductTrustLevelConverter.Convert(rule.TrustLevel), Convert(rule.ApplicationCategory));
        }

        public IpRule Convert(SDKIpRule rule)
        {
            // LastChangeTime arrives as text; if it is null, empty or unparseable under the
            // current culture, the clock's current time is used instead.
            var lastChangeTime = DateTime.TryParse(rule.LastChangeTime, out var dateTime) ? dateTime : _clock.Now;
            return new IpRule(rule.RuleId, rule.RemoteAddr, lastChangeTime, SdkRuleActionToProductRuleActionConverter.Convert(rule.RuleAction));
        }

        private static AppCategory Convert(SDKRuleApplicationCategory sdkAppCategory)
        {
            // Only Application maps to MobileApp; every other SDK category becomes Unknown.
            return sdkAppCategory == SDKRuleApplicationCategory.Application ? AppCategory.MobileApp : AppCategory.Unknown;
        }
    }
}
