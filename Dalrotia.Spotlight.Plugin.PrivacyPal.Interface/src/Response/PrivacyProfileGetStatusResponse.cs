using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response
{
    /// <summary>
    /// The response for "PrivacyProfile.GetStatus".
    /// </summary>
    [Serializable]
    public class PrivacyProfileGetStatusResponse : PrivacyProfileCheckResponse
    {
        /// <summary>
        /// Indicates if the tuning manger is initialized.
        /// </summary>
        public bool Initialized { get; set; }

        /// <summary>
        /// Indicates if a restart is needed.
        /// </summary>
        public bool RestartNeeded { get; set; }
    }
}
