using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Represents a privacy tuning rule.
    /// </summary>
    public class TuningRule
    {
        #region private members

        /// <summary>
        /// Cached enabled state per level. A level missing here makes IsEnabled throw, except
        /// Current, which is computed on demand, and CurrentChanged, which is read from
        /// IsEnabledNew.
        /// </summary>
        private readonly Dictionary<PrivacyLevel, bool> _enabledInLevel = new Dictionary<PrivacyLevel, bool>();

        #endregion private members

        #region Public properties

        /// <summary>
        /// Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Category.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// It is true when it is in "Recommended" or "Enhanced" profile.
        /// </summary>
        public bool IsSafe => (IsEnabled(PrivacyLevel.Recommended) || IsEnabled(PrivacyLevel.Enhanced));

        /// <summary>
        /// CommonOption_ID referenec used.
        /// </summary>
        public string CommonOptionId { get; set; }

        public string OsVersions { get; set; }

        /// <summary>
        /// Indicates if the rule is enabled in the "Custom" level. Can change in the GUI.
        /// </summary>
        public bool IsEnabledNew { get; set; }

        /// <summary>
        /// Rule components.
        /// </summary>
        public List<TuningRuleComponent> Components { get; set; }

        #endregion Public properties

        /// <summary>
        /// Components starts empty. A rule with no components counts as enabled in Current, because
        /// All over an empty list is true.
        /// </summary>
        public TuningRule()
        {
            Components = new List<TuningRuleComponent>();
        }

        #region Public methods

        /// <summary>
        /// Current is computed on first use or when refresh is true. CurrentChanged returns
        /// IsEnabledNew. Any other level must be set with SetEnabledInProfile first.
        /// </summary>
        public bool IsEnabled(PrivacyLevel level, bool refresh = false)
        {
            switch (level)
            {
                case PrivacyLevel.Current:
                    //Refresh the value if needed.
                    if (refresh || !_enabledInLevel.ContainsKey(level))
                    {
                        // Enabled only when every component's current value equals its OnValue as
                        // an exact string.
                        _enabledInLevel[level] = Components.All(r => r.OnValue == r.GetCurrentValue());
                    }
                    break;

                case PrivacyLevel.CurrentChanged:
                    return IsEnabledNew;
            }

            if (!_enabledInLevel.ContainsKey(level)) { throw new InvalidOperationException($"The privacy level {level} is not initialized yet."); }

            return _enabledInLevel[level];
        }

        /// <summary>
        /// Adds the level or overwrites it, so calling it twice for one level never throws.
        /// </summary>
        public void SetEnabledInProfile(PrivacyLevel privacyLevel, bool enabled)
        {
            if (!_enabledInLevel.ContainsKey(privacyLevel)) _enabledInLevel.Add(privacyLevel, enabled);
            else _enabledInLevel[privacyLevel] = enabled;
        }

        /// <summary>
        /// Apply the rule.
        /// </summary>
        /// <param name="level">"Current" for Info.xml or "CurrentChanged" for the new values.</param>
        public bool Apply(PrivacyLevel level)
        {
            bool result = false;
            // Reads Current straight from the cache. Call IsEnabled(Current) or set Current first,
            // or this throws KeyNotFoundException.
            if (IsEnabledNew != _enabledInLevel[PrivacyLevel.Current])
            {
                foreach (TuningRuleComponent comp in Components)
                {
                    // Every component is switched, even after one has succeeded. The result is
                    // true if any component reports a change.
                    if (IsEnabledNew ? comp.TurnOn() : comp.TurnOff())
                        result = true;
                }

                // If no component changed, the cached Current keeps its old value.
                if (result)
                    _enabledInLevel[PrivacyLevel.Current] = IsEnabledNew;
            }

            // Custom takes IsEnabledNew for CurrentChanged even when nothing was switched.
            if (level == PrivacyLevel.CurrentChanged)
                _enabledInLevel[PrivacyLevel.Custom] = IsEnabledNew;

            return result;
        }

        #endregion Public methods
    }
}
