using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Organizes and holds privacy tuning rules and its groups.
    /// </summary>
    public interface IPrivacyMap
    {
        /// <summary>
        /// True when the map holds at least one rule.
        /// </summary>
        bool Any();

        /// <summary>
        /// Returns rules, filtered by category.
        /// </summary>
        List<TuningRule> Get(string category = null);

        /// <summary>
        /// Update rules categories.
        /// </summary>
        void UpdateCategories(string category);

        /// <summary>
        /// Add new rule.
        /// </summary>
        void AddRule(string category, TuningRule rule);

        /// <summary>
        /// Remove an specific rule.
        /// </summary>
        void RemoveRule(string category, TuningRule rule);

        /// <summary>
        /// Remove all rules.
        /// </summary>
        void Clear();

        /// <summary>
        /// Prepares the map before levels are set up or queried.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Applys a level.
        /// </summary>
        void SetupTuning(PrivacyLevel privacyLevel, bool refresh = false);

        /// <summary>
        /// Returns the available profiles
        /// </summary>
        List<PrivacyLevel> GetAvailableProfiles();

        /// <summary>
        /// Applys PrivacyLevel.CurrentChanged to the registry, store to "Privacy.Tuning.conf" and  "PrivacyPal.conf".
        /// </summary>
        void SaveCustomProfile();
    }
}
