using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// On while the product feature set has NcpSmartScanEventBasedMessagingEnabled.
    /// </summary>
    [ExportEx(typeof(ISmartScanFeature))]
    public class SmartScanFeature : ISmartScanFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public SmartScanFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public string EventName => "smart_scan";

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpSmartScanEventBasedMessagingEnabled)) == true;
    }
}
