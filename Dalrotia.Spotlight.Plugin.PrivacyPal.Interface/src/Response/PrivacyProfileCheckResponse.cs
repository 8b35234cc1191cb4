using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The response for "PrivacyProfile.Check".
    /// </summary>
    [Serializable]
    public class PrivacyProfileCheckResponse : DefaultResponse
    {
        /// <summary>
        /// The detected privacy level.
        /// </summary>
        public PrivacyLevel Level { get; set; }

        /// <summary>
        /// The current mode.
        /// </summary>
        public PrivacyProfileMode Mode { get; set; }
    }
}
