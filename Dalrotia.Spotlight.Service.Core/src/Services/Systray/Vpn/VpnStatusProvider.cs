using System;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn
{
    /// <summary>
    /// The tray's VPN status: the connection status of the VPN service, or Unavailable while the
    /// VPN connect feature is not Available, the same check that VpnModel.Connect makes.
    /// </summary>
    [ExportEx(typeof(IVpnStatusProvider))]
    internal sealed class VpnStatusProvider : IVpnStatusProvider
    {
        private readonly IVpnConnectionStatusProvider _connectionStatus;
        private readonly IReactiveProperty<TradeComplianceStatus> _status;

        public VpnStatusProvider(IVpnConnectionStatusProvider connectionStatus, IFeatureTradeComplianceStatusProvider featureCompliance)
        {
            _connectionStatus = connectionStatus;
            _status = featureCompliance.GetStatus(VpnFeature.Connect);
            _connectionStatus.StatusChanged += (sender, status) => StatusChanged?.Invoke(this, ToVpnStatus(status));
            _status.SkipCurrentValue().Subscribe(_ => StatusChanged?.Invoke(this, GetStatus()));
        }

        public event EventHandler<VpnStatus> StatusChanged;

        public VpnStatus GetStatus()
        {
            return ToVpnStatus(_connectionStatus.GetStatus());
        }

        private VpnStatus ToVpnStatus(VpnConnectionStatus status)
        {
            if (_status.Value != TradeComplianceStatus.Available)
            {
                return VpnStatus.Unavailable;
            }

            switch (status)
            {
                case VpnConnectionStatus.Connecting:
                    return VpnStatus.Connecting;
                case VpnConnectionStatus.Connected:
                    return VpnStatus.Connected;
                case VpnConnectionStatus.Disconnecting:
                    return VpnStatus.Disconnecting;
                case VpnConnectionStatus.Disconnected:
                    return VpnStatus.Disconnected;
                default:
                    return VpnStatus.Unknown;
            }
        }
    }
}
