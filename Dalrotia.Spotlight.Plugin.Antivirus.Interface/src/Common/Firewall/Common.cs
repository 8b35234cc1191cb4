/*
 * Enums for firewall trust levels, IP rule actions, IP incident types and inspection kinds.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public enum FirewallTrustLevel
    {
        Clean,
        Suspicious,
        /// <summary>
        /// Pinned to 99, so the following Trusted becomes 100, while Clean and Suspicious stay 0
        /// and 1.
        /// </summary>
        Unknown = 99,
        Trusted
    }

    public enum IpRuleAction
    {
        Allow,
        Block,
        AllowTemp,
        BlockTemp,
        Strict
    }

    public enum IpIncidentType
    {
        PortScan
    }

    public enum FirewallInspectType
    {
        Inspect = 0,
        Reinspect = 1,
        Action = 2
    }
}
