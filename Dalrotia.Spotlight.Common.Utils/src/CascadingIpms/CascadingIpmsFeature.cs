using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.CascadingIpms
{
    /// <summary>
    /// On while the product feature set has CascadingIpms; a feature set that does not define it
    /// counts as off.
    /// </summary>
    [ExportEx(typeof(ICascadingIpmsFeature))]
    public class CascadingIpmsFeature : ICascadingIpmsFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public CascadingIpmsFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.CascadingIpms)) == true;
    }
}
