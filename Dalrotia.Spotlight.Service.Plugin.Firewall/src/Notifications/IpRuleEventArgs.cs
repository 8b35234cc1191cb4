/*
 * Event data for an intruder protection alert, pairing the IP rule with its details; both are
 * passed through Guard.NotNull before being stored.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    public sealed class IpRuleEventArgs : EventArgs
    {
        public IpRuleEventArgs(IpRule rule, IpRuleDetails ruleDetails)
        {
            Rule = Guard.NotNull(rule, nameof(rule));
            RuleDetails = Guard.NotNull(ruleDetails, nameof(ruleDetails));
        }

        public IpRule Rule { get; }

        public IpRuleDetails RuleDetails { get; }
    }
}
