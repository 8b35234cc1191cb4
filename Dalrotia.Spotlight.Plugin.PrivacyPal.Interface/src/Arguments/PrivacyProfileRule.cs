using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// PrivacyProfileRule cabcapsulates all data related to a tuning rule.
    /// </summary>
    [Serializable]
    public class PrivacyProfileRule : DefaultArgs
    {
        /// <summary>
        /// Rule id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Category.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// True if the rule is enabled. If the Profile is "Custom" it is the Common and If the Profile is "CurrentChanged" it is the Changed value.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// It is true when it is in "Recommended" or "Enhanced" profile.
        /// </summary>
        public bool IsSafe { get; set; }

        /// <summary>
        /// CommonOption_ID referenec used.
        /// </summary>
        public string CommonOptionId { get; set; }

        /// <summary>
        /// OS.
        /// </summary>
        public string OsVersions { get; set; }
    }
}
