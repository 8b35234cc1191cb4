using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The response for "PrivacyProfile.GetProfiles".
    /// </summary>
    [Serializable]
    public class PrivacyProfilesGetProfilesResponse : DefaultResponse
    {
        /// <summary>
        /// List with the available profiles.
        /// </summary>
        public List<PrivacyLevel> Profiles { get; set; }
    }
}
