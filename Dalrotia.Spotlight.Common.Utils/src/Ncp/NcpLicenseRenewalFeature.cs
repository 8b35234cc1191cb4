using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    /// <summary>
    /// On while the product feature set has NcpLicenseRenewal.
    /// </summary>
    [ExportEx(typeof(INcpLicenseRenewalFeature))]
    public class NcpLicenseRenewalFeature : INcpLicenseRenewalFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public NcpLicenseRenewalFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpLicenseRenewal)) == true;
    }
}
