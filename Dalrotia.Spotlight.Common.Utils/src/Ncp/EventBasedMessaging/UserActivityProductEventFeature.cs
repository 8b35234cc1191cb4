using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// On while the product feature set has NcpUserActivityProductEvent.
    /// </summary>
    [ExportEx(typeof(IUserActivityProductEventFeature))]
    public class UserActivityProductEventFeature : IUserActivityProductEventFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public UserActivityProductEventFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public string EventName => "user_activity";

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpUserActivityProductEvent)) == true;
    }
}
