/*
 * Plain data holder pairing a VPN connection status with an error code and a message string.
 */
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
    public class VpnStatusInfo
    {
        public VpnConnectionStatus Status { get; set; }
        public VpnErrorCode ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
