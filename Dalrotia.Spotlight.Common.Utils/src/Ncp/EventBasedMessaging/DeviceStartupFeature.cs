using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// An event-based message of the messaging service, so on while the product feature set has
    /// NcpEventBasedMessagingEnabled.
    /// </summary>
    [ExportEx(typeof(IDeviceStartupFeature))]
    public class DeviceStartupFeature : IDeviceStartupFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public DeviceStartupFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpEventBasedMessagingEnabled)) == true;

        public string EventName => "device_startup";
    }
}
