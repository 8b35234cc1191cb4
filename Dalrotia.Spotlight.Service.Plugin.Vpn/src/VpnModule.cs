/*
 * Registers the VPN country verifier with the trade compliance registry for VpnFeature.Connect,
 * the feature whose status TradeComplianceFilter reads. Both objects are resolved from the
 * container passed to RegisterTypes.
 */
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Service.Core.Services.TradeCompliance;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Vpn.TradeCompliance;
using DryIoc;
using DryIocAttributes;
using static DryIoc.Resolver;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IModule))]
    internal class VpnModule : IModule
    {
        public void RegisterTypes(IContainer container)
        {
            VpnCountryFeatureVerifier vpnCountryFeatureVerifier = Resolve<VpnCountryFeatureVerifier>(container);
            IFeatureTradeComplianceVerifierRegistry featureTradeComplianceVerifierRegistry =
                Resolve<IFeatureTradeComplianceVerifierRegistry>(container);
            featureTradeComplianceVerifierRegistry.AddVerifier(VpnFeature.Connect,
                vpnCountryFeatureVerifier);
        }
    }
}
