using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The response for "PrivacyProfile.GetCurrentLevel".
    /// </summary>
    [Serializable]
    public class PrivacyProfileGetCurrentLevelResponse : PrivacyProfileCheckResponse
    {
        /// <summary>
        /// How many rules were changed.
        /// </summary>
        public int BrokenRulesCount { get; set; }

        /// <summary>
        /// Indicates if a restart is needed.
        /// </summary>
        public bool RestartNeeded { get; set; }
    }
}
