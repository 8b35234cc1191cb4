/*
 * RuleId input that GetRuleDetails and GetIpRuleDetails both take.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class RuleDetailsArgs : DefaultArgs
    {
        public string RuleId { get; set; }
    }
}
