/*
 * Signature states numbered 0 to 6 in declaration order; an unset field defaults to NotAvailable.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    [Serializable]
    public enum SignatureState
    {
        NotAvailable,
        Valid,
        Invalid,
        Signed,
        Unsigned,
        Unknown,
        Undefined
    }
}
