/*
 * Response of GetIpRuleDetails, holding the IpRuleDetails record wrapped in the Functional
 * library's Maybe type.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Response
{
    [Serializable]
    public class IpRuleDetailsResponse : DefaultResponse
    {
        public Maybe<IpRuleDetails> RuleDetails { get; set; }
    }
}
