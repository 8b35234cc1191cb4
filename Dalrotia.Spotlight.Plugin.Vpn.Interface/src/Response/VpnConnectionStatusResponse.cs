/*
 * Reply to GetStatus, adding the current VpnConnectionStatus to the fields inherited from
 * DefaultResponse.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Response
{
    [Serializable]
    public class VpnConnectionStatusResponse : DefaultResponse
    {
        public VpnConnectionStatus Status { get; set; }
    }
}
