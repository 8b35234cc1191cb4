using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Active for a known licence while the product feature set has ZalneTiaEdition.
    /// </summary>
    [ExportEx(typeof(IZalneTiaFeature))]
    public class ZalneTiaFeature : IZalneTiaFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public ZalneTiaFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsActive(LicenseInformation license)
        {
            return license != null && _featureSet.Contains(nameof(Features.Features.ZalneTiaEdition)) == true;
        }
    }
}
