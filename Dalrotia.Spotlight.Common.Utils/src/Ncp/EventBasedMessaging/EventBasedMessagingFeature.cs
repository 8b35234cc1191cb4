using System;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// On while the product feature set has NcpEventBasedMessagingEnabled. The shortest time between
    /// two messages of one category is read in whole seconds from the Ncp settings section
    /// (entry "EventBasedMessageLimitSec." + category); no entry gives zero, no limit.
    /// </summary>
    [ExportEx(typeof(IFeature))]
    public class EventBasedMessagingFeature : IFeature
    {
        private const string CategoryLimitPrefix = "EventBasedMessageLimitSec.";

        private readonly IReadOnlyProductFeatureSet _featureSet;
        private readonly IReadOnlyGlobalSettings _settings;

        public EventBasedMessagingFeature(IReadOnlyProductFeatureSet featureSet, IReadOnlyGlobalSettings settings)
        {
            _featureSet = featureSet;
            _settings = settings;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpEventBasedMessagingEnabled)) == true;

        public TimeSpan GetCategoryLimit(string category) =>
            _settings.Read<int>(SettingsSections.Ncp, CategoryLimitPrefix + category)
                .Match(seconds => TimeSpan.FromSeconds(seconds), () => TimeSpan.Zero);
    }
}
