/*
 * Immutable value carrying one VPN status change: the status left, the status entered and the
 * error code reported with it; StateFactory unpacks it through Deconstruct to pick the quick
 * action state.
 */
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
    internal readonly struct StateTransition
    {
        public StateTransition(
            VpnConnectionStatus from,
            VpnConnectionStatus to,
            VpnErrorCode errorCode)
        {
            From = from;
            To = to;
            ErrorCode = errorCode;
        }

        public VpnConnectionStatus From { get; }

        public VpnConnectionStatus To { get; }

        public VpnErrorCode ErrorCode { get; }

        public void Deconstruct(out VpnConnectionStatus from, out VpnConnectionStatus to, out VpnErrorCode errorCode)
        {
            from = From;
            to = To;
            errorCode = ErrorCode;
        }

        /// <summary>
        /// Formats as, for example, "Connecting =&gt; NotConnected (NoError)".
        /// </summary>
        public override string ToString()
        {
            return $"{From} => {To} ({ErrorCode})";
        }
    }
}
