/*
 * Carries the input for adding an application rule: the executable path and the RuleAction to
 * apply to it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public class AddAppRuleArgs : DefaultArgs
    {
        public string Path { get; set; }
        public RuleAction RuleAction { get; set; }
    }
}
