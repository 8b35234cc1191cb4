/*
 * Allow is an alias of Permit (0); Ask, Auto and Strict reach the telemetry default branch.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum RuleAction
    {
        Permit = 0,
        Block = 1,
        BlockOnce = 2,
        Allow = Permit,
        Ask = 3,
        Auto = 4,
        Strict = 5
    }
}
