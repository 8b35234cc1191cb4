/*
 * Reports the current product feature set to heartbeat telemetry as one "Features" property that
 * holds an array.
 */
using DryIocAttributes;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Core.Features;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal class HeartbeatFeaturesPropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly IProductFeatureSet _features;

        public HeartbeatFeaturesPropertiesProvider(IProductFeatureSet features)
        {
            _features = features;
        }

        /// <summary>
        /// ToArray takes a snapshot of the feature set when this method is called, so later changes
        /// to the set do not alter a sequence that was already returned.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            return new[] { new KeyValuePair<string, object>("Features", _features.ToArray()) };
        }
    }
}
