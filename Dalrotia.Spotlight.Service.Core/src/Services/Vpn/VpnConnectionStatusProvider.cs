/*
 * Adapts the VPN service host to a simpler status provider. GetStatus returns only the status from
 * the host's current status result. Each host StatusChanged event is re-raised with this provider
 * as the sender and only the status taken from the event arguments.
 */
using System;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Vpn
{
    [ExportEx(typeof(IVpnConnectionStatusProvider))]
    public class VpnConnectionStatusProvider : IVpnConnectionStatusProvider
    {
        private readonly IVpnServiceHost _vpnService;

        public VpnConnectionStatusProvider(IVpnServiceHost vpnService)
        {
            _vpnService = vpnService;
            _vpnService.StatusChanged += RaiseStatusChanged;
        }


        public event EventHandler<VpnConnectionStatus> StatusChanged;


        public VpnConnectionStatus GetStatus()
        {
            return _vpnService.GetStatus().Status;
        }


        private void RaiseStatusChanged(object sender, VpnConnectionStatusEventArgs e)
        {
            // When nothing is subscribed, the host's change is dropped.
            StatusChanged?.Invoke(this, e.Status);
        }
    }
}
