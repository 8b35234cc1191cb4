/*
 * Adds the user's registration state and US compliance approval to heartbeat telemetry. Fixed
 * fallback values are used when either one is unknown.
 */
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal sealed class HeartbeatUserProfilePropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly IProfileProvider _profileProvider;

        public HeartbeatUserProfilePropertiesProvider(IProfileProvider profileProvider)
        {
            _profileProvider = profileProvider;
        }


        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            var registered = _profileProvider.IsUserRegistered();
            // An unknown registration state is reported as false, not left out.
            yield return new KeyValuePair<string, object>("logged_in", registered.ValueOr(false));

            // With no profile loaded, the property is the string "n/a". Otherwise it is the
            // profile's own approval value, so the value's type depends on whether a profile
            // exists.
            yield return new KeyValuePair<string, object>("us_compliance_approved", _profileProvider.Profile.Value
                .Select(profile => profile.UsComplianceApproved)
                .ValueOr("n/a"));
        }
    }
}
