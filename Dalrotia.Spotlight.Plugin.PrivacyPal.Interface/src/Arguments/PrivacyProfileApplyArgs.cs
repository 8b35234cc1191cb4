/*
 * Names the privacy level and profile mode that a caller asks the service to apply.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The argument for "PrivacyProfile.Apply".
    /// </summary>
    [Serializable]
    public class PrivacyProfileApplyArgs : DefaultArgs
    {
        /// <summary>
        /// Left unset, this is Current rather than None, because None is -1 and Current is 0.
        /// </summary>
        public PrivacyLevel Level { get; set; }

        public PrivacyProfileMode Mode { get; set; }
    }
}
