using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Vpn
{
    /// <summary>
    /// Integrated while the product feature set has IntegratedVpn; a feature set that does not
    /// define it counts as not integrated.
    /// </summary>
    [ExportEx(typeof(IVpnSettings))]
    public class VpnSettings : IVpnSettings
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public VpnSettings(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsIntegrated => _featureSet.Contains(nameof(Features.Features.IntegratedVpn)) == true;
    }
}
