using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp
{
    /// <summary>
    /// On while the product feature set has NcpExperimentsEnabled.
    /// </summary>
    [ExportEx(typeof(INcpExperimentFeature))]
    public class NcpExperimentFeature : INcpExperimentFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public NcpExperimentFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpExperimentsEnabled)) == true;
    }
}
