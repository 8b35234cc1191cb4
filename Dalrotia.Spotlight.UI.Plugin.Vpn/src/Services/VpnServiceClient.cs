/*
 * Gives the UI a client-side IVpnServiceClient that forwards each VPN request to the host service
 * identified by IVpnServiceHost. Every method is a one-line call to the base SendCommand<T>,
 * optionally carrying an arguments object, and returns the typed response. The class also declares
 * eight events (status, regions, license, latency, IP, selected region, traffic and disconnect
 * timer) as part of the interface that subscribers attach to. It keeps no state of its own beyond
 * what ClientBaseService holds.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using DryIocAttributes;
using System;
using IContainer = DryIoc.IContainer;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Services
{
    [ExportEx(typeof(IVpnServiceClient))]
    public class VpnServiceClient : ClientBaseService, IVpnServiceClient
    {
        public VpnServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Tells the base class which host-side service contract these commands are addressed to.
        /// </summary>
        protected override Type HostServiceType => typeof(IVpnServiceHost);

        /// <summary>
        /// None of these events is raised by code in this class; they exist so callers can
        /// subscribe through IVpnServiceClient.
        /// </summary>
        public event EventHandler<VpnConnectionStatusEventArgs> StatusChanged;
        public event EventHandler<VpnRegionsEventArgs> RegionsChanged;
        public event EventHandler<VpnLicenseEventArgs> LicenseChanged;
        public event EventHandler<VpnLatencyEventArgs> LatencyChanged;
        public event EventHandler<VpnIpEventArgs> IpRefreshed;
        public event EventHandler<VpnSelectedRegionEventArgs> SelectedRegionChanged;
        public event EventHandler<VpnTrafficEventArgs> TrafficChanged;
        public event EventHandler<VpnDisconnectTimerEventArgs> DisconnectTimerChanged;

        /// <summary>
        /// Connect is one of two requests that pass an arguments object; the other is
        /// GuiOpenedTrigger.
        /// </summary>
        public DefaultResponse ConnectVpn(VpnConnectionArgs args)
            => SendCommand<DefaultResponse>(args);

        public DefaultResponse DisconnectVpn() => SendCommand<DefaultResponse>();

        public VpnConnectionStatusResponse GetStatus()
            => SendCommand<VpnConnectionStatusResponse>();

        /// <summary>
        /// The Refresh* requests return only a DefaultResponse, so the refreshed data itself is not
        /// part of their return value.
        /// </summary>
        public DefaultResponse RefreshRegions()
            => SendCommand<DefaultResponse>();

        public VpnLicenseResponse GetLicense()
            => SendCommand<VpnLicenseResponse>();

        public DefaultResponse RefreshIp()
            => SendCommand<DefaultResponse>();

        public DefaultResponse RefreshSelectedRegion()
            => SendCommand<DefaultResponse>();

        public DefaultResponse RefreshTraffic()
            => SendCommand<DefaultResponse>();

        public DefaultResponse GuiOpenedTrigger(VpnGuiOpenedArgs guiOpenedArgs)
            => SendCommand<DefaultResponse>(guiOpenedArgs);

        public DefaultResponse RestartVpnService()
            => SendCommand<DefaultResponse>();

        public DefaultResponse TileOpened()
            => SendCommand<DefaultResponse>();
    }
}
