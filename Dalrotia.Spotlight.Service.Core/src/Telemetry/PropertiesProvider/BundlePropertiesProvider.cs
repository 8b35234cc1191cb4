/*
 * Adds the bundle identifier to dynamic telemetry properties when one is present and not blank.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IDynamicPropertiesProvider))]
    public class BundlePropertiesProvider : IDynamicPropertiesProvider
    {
        private readonly IBundleIdProvider _bundleIdProvider;

        public BundlePropertiesProvider(IBundleIdProvider bundleIdProvider)
        {
            _bundleIdProvider = bundleIdProvider;
        }
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // An absent ID becomes the default value. Null, empty and whitespace-only IDs all
            // result in no property.
            var bundleId = _bundleIdProvider.GetBundleId().ValueOrDefault();
            if (!string.IsNullOrWhiteSpace(bundleId))
            {
                yield return new KeyValuePair<string, object>("Bundle ID", bundleId);
            }
        }
    }
}
