/*
 * Describes a single rule change. Its fields mirror PrivacyProfileRule: Id, Category,
 * CommonOptionId and IsEnabled.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments
{
    /// <summary>
    /// The argument for "PrivacyProfile.Synchronize".
    /// </summary>
    [Serializable]
    public class PrivacyProfileSynchArgs : DefaultArgs
    {
        public PrivacyProfileSynchArgs()
        {
            // Defaults to CurrentChanged, the level at which TuningRule.IsEnabled returns
            // IsEnabledNew and TuningRule.Apply also writes the value under Custom.
            Level = PrivacyLevel.CurrentChanged;
        }

        public int Id { get; set; }

        public string Category { get; set; }

        public string CommonOptionId { get; set; }

        public PrivacyLevel Level { get; set; }

        public PrivacyProfileMode Mode { get; set; }

        public bool IsEnabled { get; set; }
    }
}
