/*
 * Adds two heartbeat telemetry properties, the current privacy profile level and mode, both read
 * from the privacy profile service.
 */
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatPrivacyProfilePropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly IPrivacyProfileServiceHost _privacyProfileService;

        public HeartbeatPrivacyProfilePropertiesProvider(IPrivacyProfileServiceHost privacyProfileService)
        {
            _privacyProfileService = privacyProfileService;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // If no service was injected, the sequence is empty instead of failing.
            if (_privacyProfileService == null)
                yield break;

            // Because this method is an iterator, the status is fetched only when enumeration
            // starts, and it is fetched again on every new enumeration.
            var currentPrivacyLevel = _privacyProfileService.GetStatus(new PrivacyProfileStatusArgs { ReadStatus = true });
            yield return Property("privacy_profile", currentPrivacyLevel.Level);
            yield return Property("privacy_mode", currentPrivacyLevel.Mode);
        }

        private static KeyValuePair<string, object> Property(string name, object value)
        {
            return new KeyValuePair<string, object>(name, value);
        }
    }
}
