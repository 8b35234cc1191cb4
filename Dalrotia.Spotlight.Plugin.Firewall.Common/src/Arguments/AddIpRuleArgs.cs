/*
 * Carries the input for adding an IP rule: an address string and its RuleAction, with no address
 * validation here.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class AddIpRuleArgs : DefaultArgs
    {
        public string IpAddress { get; set; }
        public RuleAction RuleAction { get; set; }
    }
}
