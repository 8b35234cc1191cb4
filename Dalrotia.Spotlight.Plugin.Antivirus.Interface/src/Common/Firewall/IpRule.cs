/*
 * Value type for one IP rule: the action applied to a remote address, with expiry and last-change
 * times kept as strings.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct IpRule
    {
        public string RuleId { get; set; }
        public IpRuleAction RuleAction { get; set; }
        public string RemoteAddr { get; set; }
        public string ExpirationTime { get; set; }
        public string LastChangeTime { get; set; }
    }
}
