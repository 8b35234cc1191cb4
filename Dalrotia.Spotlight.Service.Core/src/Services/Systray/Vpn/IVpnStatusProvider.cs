/*
 * Returns the current VPN status and raises StatusChanged with a new VpnStatus value.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn
{
    public interface IVpnStatusProvider
    {
        event EventHandler<VpnStatus> StatusChanged;
        VpnStatus GetStatus();
    }
}
