/*
 * Returns the VPN plugin's connection status and raises StatusChanged with each new value.
 */
using System;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Core.Services.Vpn
{
    public interface IVpnConnectionStatusProvider
    {
        event EventHandler<VpnConnectionStatus> StatusChanged;
        VpnConnectionStatus GetStatus();
    }
}
