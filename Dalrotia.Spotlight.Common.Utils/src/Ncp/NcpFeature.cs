using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    /// <summary>
    /// On while the product feature set has IntegratedNcp; a feature set that does not define it
    /// counts as off.
    /// </summary>
    [ExportEx(typeof(INcpFeature))]
    public class NcpFeature : INcpFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public NcpFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.IntegratedNcp)) == true;
    }
}
