/*
 * Trust levels 0 to 4; an unset field defaults to Unknown.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum TrustLevel
    {
        Unknown,
        Trusted,
        None,
        Certificate,
        NotSpecified
    }
}
