using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// On while the product feature set has NcpDailyEvent.
    /// </summary>
    [ExportEx(typeof(IDailyEventFeature))]
    public class DailyEventFeature : IDailyEventFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public DailyEventFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpDailyEvent)) == true;
    }
}
