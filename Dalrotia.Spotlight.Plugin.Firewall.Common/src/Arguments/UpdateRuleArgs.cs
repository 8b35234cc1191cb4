/*
 * Input to both UpdateRule and UpdateIpRule: the rule's string id and the RuleAction to set.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class UpdateRuleArgs : DefaultArgs
    {
        public string RuleId { get; set; }
        public RuleAction RuleAction { get; set; }
    }
}
