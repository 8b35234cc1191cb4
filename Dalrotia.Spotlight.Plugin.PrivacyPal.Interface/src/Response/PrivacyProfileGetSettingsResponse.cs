using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The response for "PrivacyProfile.GetSettings".
    /// </summary>
    [Serializable]
    public class PrivacyProfileGetSettingsResponse : DefaultResponse
    {
        /// <summary>
        /// Requested profile rules.
        /// </summary>
        public List<PrivacyProfileRule> Rules { get; set; }
    }
}
