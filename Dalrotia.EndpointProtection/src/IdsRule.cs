/*
 * IDS rule tying a rule id and an IdsRuleAction to one remote address string; both times stay
 * strings, so their format is not checked here.
 */
namespace Dalrotia.EndpointProtection
{
    using System.Runtime.Serialization;

    [DataContract]
    public struct IdsRule
    {
        [DataMember(Name = "ruleId")]
        public string RuleId { get; set; }

        [DataMember(Name = "ruleAction")]
        public IdsRuleAction RuleAction { get; set; }

        [DataMember(Name = "remoteAddr")]
        public string RemoteAddr { get; set; }

        [DataMember(Name = "expirationTime")]
        public string ExpirationTime { get; set; }

        [DataMember(Name = "lastChangeTime")]
        public string LastChangeTime { get; set; }
    };
}
