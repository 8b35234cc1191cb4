/*
 * Names by string RuleId the rule that RemoveRule or RemoveIpRule acts on.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class RemoveRuleArgs : DefaultArgs
    {
        public string RuleId { get; set; }
    }
}
