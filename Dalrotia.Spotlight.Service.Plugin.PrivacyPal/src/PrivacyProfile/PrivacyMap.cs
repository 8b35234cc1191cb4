/*
 * Keeps tuning rules grouped by category and builds privacy profiles from them. Initialize loads
 * the raw rules, passes them to the parser together with this map, drops rules that have no valid
 * components left, then merges the saved Factory and Custom profiles from storage. If no Factory
 * profile was found, it records each rule's current state as the Factory profile and saves it.
 * SetupTuning later sets each rule's IsEnabledNew for a chosen level, and SaveCustomProfile stores
 * those values as the Custom profile. The rule dictionary and the profile list are shared mutable
 * state with no locking.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    /// <summary>
    ///     Class for storing all tuning rules
    /// </summary>
    [ExportEx(typeof(IPrivacyMap), IfAlreadyExported.AppendNotKeyed)]
    public class PrivacyMap : IPrivacyMap
    {
        #region Constructor

        public PrivacyMap(IRulesParser rulesParser, IRulesLoader rulesLoader, IPrivacyProfileStorage privacyProfileStorage)
        {
            _rulesParser = rulesParser;
            _rulesLoader = rulesLoader;
            _privacyProfileStorage = privacyProfileStorage;
        }

        #endregion

        #region Fields

        private readonly IRulesParser _rulesParser;
        private readonly IRulesLoader _rulesLoader;
        private readonly IPrivacyProfileStorage _privacyProfileStorage;

        /// <summary>
        /// Starts with three levels. Factory and Custom are appended later, either when they are
        /// found in storage or when they are created, and each append is guarded by Contains so no
        /// level is added twice.
        /// </summary>
        private readonly List<PrivacyLevel> _availableProfiles = new List<PrivacyLevel>
        {
            PrivacyLevel.SecureRecommended,
            PrivacyLevel.HardenSystem,
            PrivacyLevel.Current
        };

        /// <summary>
        /// Maps a category name to the rules in that category. Get(null) flattens it in dictionary
        /// enumeration order.
        /// </summary>
        private readonly Dictionary<string, List<TuningRule>> _tuning = new Dictionary<string, List<TuningRule>>();

        private readonly ILogger _logger = LoggerFactory.GetLogger<PrivacyMap>(Component.PrivacyPal);

        #endregion

        #region Public methods

        public string UserSid { get; set; } = null;

        public bool Any()
        {
            return _tuning.Any();
        }

        /// <summary>
        /// With a category, this returns the stored list itself, so edits to the result change the
        /// map, and an unknown category throws KeyNotFoundException. With null, it returns a new
        /// flattened list.
        /// </summary>
        public List<TuningRule> Get(string category = null)
        {
            if (category == null)
            {
                //If the category is null, the user wants to get all tunings rules from all categories
                return _tuning.SelectMany(t => t.Value).ToList();
            }

            return _tuning[category];
        }

        /// <summary>
        /// Must run for a category before AddRule or RemoveRule, because those index the dictionary
        /// directly and throw for an unknown key.
        /// </summary>
        public void UpdateCategories(string category)
        {
            if (!_tuning.ContainsKey(category))
            {
                _tuning.Add(category, new List<TuningRule>());
            }
        }

        public void AddRule(string category, TuningRule rule)
        {
            _tuning[category].Add(rule);
        }

        public void RemoveRule(string category, TuningRule rule)
        {
            // List.Remove drops only the first equal item and does nothing if the rule is absent.
            _tuning[category].Remove(rule);
        }

        public void Clear()
        {
            _tuning.Clear();
        }

        public void Initialize()
        {
            // Any existing category key, even one with an empty list, makes this a no-op. Clear is
            // the only way to force a reload.
            if (_tuning.Any())
            {
                return;
            }

            //Get all lines from the tuning rules file
            var rules = _rulesLoader.LoadRules();

            //Parse all tuning rules
            _rulesParser.ParseRules(rules, this);

            //Drop input which does not apply to customer's system
            ValidateRules();

            // Runs after validation, so saved profiles are completed only for rules that survived.
            LoadSavedProfiles();

            // Factory is present here only if LoadSavedProfiles found a non-empty saved Factory
            // profile.
            if (!_availableProfiles.Contains(PrivacyLevel.Factory))
            {
                //Create the factory profile if it's not already available.
                var factorySettingsDictionary = new Dictionary<int, bool>();
                foreach (var tuningRule in Get())
                {
                    // Dictionary.Add throws if two rules share an Id. For example, if rule 7 is
                    // currently enabled, factory[7] is true and rule 7 is marked enabled in
                    // Factory.
                    factorySettingsDictionary.Add(tuningRule.Id, tuningRule.IsEnabled(PrivacyLevel.Current, false));
                    tuningRule.SetEnabledInProfile(PrivacyLevel.Factory, factorySettingsDictionary[tuningRule.Id]);
                }

                _availableProfiles.Add(PrivacyLevel.Factory);
                _privacyProfileStorage.SaveProfile(factorySettingsDictionary, PrivacyLevel.Factory);
            }
        }

        public void SetupTuning(PrivacyLevel privacyLevel, bool refresh = false)
        {
            foreach (var tuningRule in Get())
            {
                // For these two levels, the Factory state is ORed in. A rule enabled at Factory
                // but off in HardenSystem still gets IsEnabledNew true. The refresh flag reaches
                // IsEnabled only for the other levels.
                if (privacyLevel == PrivacyLevel.SecureRecommended || privacyLevel == PrivacyLevel.HardenSystem)
                {
                    //Need to consider the factory profile as well
                    tuningRule.IsEnabledNew = tuningRule.IsEnabled(PrivacyLevel.Factory, false) || tuningRule.IsEnabled(privacyLevel, false);
                    continue;
                }
                    
                tuningRule.IsEnabledNew = tuningRule.IsEnabled(privacyLevel, refresh);
            }
        }

        /// <summary>
        ///     Gets all the available profiles: Factory, Secure and Custom
        /// </summary>
        /// <returns>List with all the available profiles</returns>
        public List<PrivacyLevel> GetAvailableProfiles()
        {
            // Reads storage on every call, and this may also write back profiles that were missing
            // rules.
            LoadSavedProfiles();

            return _availableProfiles;
        }

        public void SaveCustomProfile()
        {
            //Save custom profile
            var customSettingsDictionary = new Dictionary<int, bool>();
            foreach (var tuningRule in Get())
            {
                // Stores the pending IsEnabledNew values, not the stored profile values. A
                // duplicate Id throws here as well.
                customSettingsDictionary.Add(tuningRule.Id, tuningRule.IsEnabledNew);
            }

            _privacyProfileStorage.SaveProfile(customSettingsDictionary, PrivacyLevel.Custom);
        }

        #endregion

        #region Private methods

        private void ValidateRules()
        {
            //Drop privacy settings which do not apply to the customer's system
            var dropRuleCount = 0;
            // Get() with no category builds a new list, so RemoveRule inside this loop does not
            // disturb the enumeration.
            foreach (var tuningRule in Get())
            {
                //Go from the back to remove from the end
                for (var i = tuningRule.Components.Count - 1; i >= 0; i--)
                {
                    // Removing at index i shifts only later elements, which have already been
                    // checked.
                    if (tuningRule.Components[i].IsValid())
                    {
                        continue;
                    }

                    //This component should be removed
                    tuningRule.Components.RemoveAt(i);
                }

                //Now, check if rule is still valid - no components left is an invalid setting
                if (tuningRule.Components.Count != 0)
                {
                    continue;
                }

                // Uses the rule's own Category as the key, so that category must exist in the map.
                RemoveRule(tuningRule.Category, tuningRule);
                dropRuleCount++;
            }

            if (dropRuleCount > 0)
            {
                _logger.Debug(
                    "Number of privacy settings not valid for this system: {RemovedSettingsCount}", dropRuleCount);
            }
        }

        /// <summary>
        ///     Goes through all saved profiles from disk and completes them with the rules they are missing
        /// </summary>
        private void LoadSavedProfiles()
        {
            // Taken once, so every profile level updates the same rule objects.
            var currentTuningRules = Get();

            foreach (var profileLevel in new[] {PrivacyLevel.Factory, PrivacyLevel.Custom})
            {
                var savedSettings = _privacyProfileStorage.LoadProfile(profileLevel);
                // An empty or absent saved profile is skipped and is not added to the available
                // list.
                if (!savedSettings.Any())
                {
                    continue;
                }

                if (!_availableProfiles.Contains(profileLevel))
                {
                    _availableProfiles.Add(profileLevel);
                }

                var updateNeeded = false;
                foreach (var tuningRule in currentTuningRules)
                {
                    if (!savedSettings.ContainsKey(tuningRule.Id))
                    {
                        _logger.Debug(
                            "The rule with {Id} is not found in saved profile {Level}", tuningRule.Id,
                            profileLevel);
                        
                        // A rule missing from the saved profile takes the system's current state.
                        // For example, new rule 12 is absent from Custom, so Custom gets 12 set to
                        // its current value and is saved again.
                        savedSettings.Add(tuningRule.Id, tuningRule.IsEnabled(PrivacyLevel.Current, false));
                        updateNeeded = true;
                    }

                    // After this step, every current rule has a value for this level.
                    tuningRule.SetEnabledInProfile(profileLevel, savedSettings[tuningRule.Id]);
                }

                if (updateNeeded)
                {
                    _logger.Debug("Profile {Level} is updated", profileLevel);
                    _privacyProfileStorage.SaveProfile(savedSettings, profileLevel);
                }
            }
        }

        #endregion
    }
}
