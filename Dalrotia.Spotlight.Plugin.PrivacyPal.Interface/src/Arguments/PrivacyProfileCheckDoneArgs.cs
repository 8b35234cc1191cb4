/*
 * Payload of the check-finished event: the detected level and the count of broken rules.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// Event arguments for "CheckFinished" event.
    /// </summary>
    [Serializable]
    public class PrivacyProfileCheckDoneArgs : Common.Interface.Arguments.DefaultArgs
    {
        /// <summary>
        /// Holds a PrivacyLevel despite the name Profile, and reads as Current when unset.
        /// </summary>
        public PrivacyLevel Profile { get; set; }

        public int BrokenRulesCount { get; set; }
    }
}
