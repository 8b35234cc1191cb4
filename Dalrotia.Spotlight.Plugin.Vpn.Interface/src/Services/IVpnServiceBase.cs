/*
 * Declares the VPN service contract as request methods alongside change events. RefreshRegions,
 * RefreshTraffic, RefreshSelectedRegion and RefreshIp return only a DefaultResponse, and each has
 * a matching event (RegionsChanged, TrafficChanged, SelectedRegionChanged, IpRefreshed) whose
 * payload type carries that data. GetStatus and GetLicense instead return their data in typed
 * responses, alongside StatusChanged and LicenseChanged. LatencyChanged and DisconnectTimerChanged
 * have no paired request method.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Services
{
    public interface IVpnServiceBase
    {
        event EventHandler<VpnConnectionStatusEventArgs> StatusChanged;

        DefaultResponse ConnectVpn(VpnConnectionArgs args);

        DefaultResponse DisconnectVpn();

        VpnConnectionStatusResponse GetStatus();

        event EventHandler<VpnRegionsEventArgs> RegionsChanged;

        DefaultResponse RefreshRegions();

        event EventHandler<VpnTrafficEventArgs> TrafficChanged;

        DefaultResponse RefreshTraffic();

        event EventHandler<VpnSelectedRegionEventArgs> SelectedRegionChanged;

        DefaultResponse RefreshSelectedRegion();

        event EventHandler<VpnLicenseEventArgs> LicenseChanged;

        VpnLicenseResponse GetLicense();

        event EventHandler<VpnLatencyEventArgs> LatencyChanged;

        event EventHandler<VpnIpEventArgs> IpRefreshed;

        DefaultResponse RefreshIp();

        DefaultResponse GuiOpenedTrigger(VpnGuiOpenedArgs guiOpenedArgs);

        DefaultResponse RestartVpnService();

        event EventHandler<VpnDisconnectTimerEventArgs> DisconnectTimerChanged;
        
        DefaultResponse TileOpened();
    }
}
