/*
 * Immutable summary of one IP rule: the constructor sets each value once, and get-only properties
 * expose it, with no validation or null checks.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public class IpRule
    {
        public IpRule(string id, string ipAddress, DateTime lastModified, RuleAction ruleAction)
        {
            Id = id;
            IpAddress = ipAddress;
            LastModified = lastModified;
            RuleAction = ruleAction;
        }

        public string Id { get; }

        public string IpAddress { get; }

        public DateTime LastModified { get; }

        public RuleAction RuleAction { get; }
    }
}
