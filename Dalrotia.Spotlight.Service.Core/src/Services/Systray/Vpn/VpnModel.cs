/*
 * Connects and disconnects the VPN through the VPN service host. Connecting is gated by the
 * trade-compliance status for the VPN connect feature.
 */
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn
{
    [ExportEx(typeof(IVpnModel))]
    internal sealed class VpnModel : IVpnModel
    {
        private readonly IVpnServiceHost _service;
        private readonly IReactiveProperty<TradeComplianceStatus> _status;

        public VpnModel(IVpnServiceHost service, IFeatureTradeComplianceStatusProvider featureCompliance)
        {
            _service = service;
            // The reactive property is kept rather than its value, so each Connect reads the
            // current compliance status.
            _status = featureCompliance.GetStatus(VpnFeature.Connect);
        }

        public void Connect()
        {
            // Any status other than Available makes Connect return silently without an error.
            // Disconnect is not gated.
            if (_status.Value != TradeComplianceStatus.Available)
            {
                return;
            }

            _service.ConnectVpn(new VpnConnectionArgs());
        }

        public void Disconnect()
        {
            _service.DisconnectVpn();
        }
    }
}
