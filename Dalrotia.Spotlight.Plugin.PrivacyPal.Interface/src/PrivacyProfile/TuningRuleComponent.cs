using System;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile
{
    /// <summary>
    /// Represents a privacy tuning rule component.
    /// </summary>
    public abstract class TuningRuleComponent
    {
        #region Public properties

        /// <summary>
        /// Registry key path (with out the main key eg. "local_machine\software\my_app" will  be "software\my_app").
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Registry key name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value needed to turn off this component. Can be a number, string or boolean.
        /// </summary>
        public string OffValue { get; set; }

        /// <summary>
        /// The value needed to turn on this component. Can be a number, string or boolean.
        /// </summary>
        public string OnValue { get; set; }

        /// <summary>
        /// The flags can  be used for sucn things as  the rule must be ignored.
        /// </summary>
        public string Flags { get; set; }

        /// <summary>
        /// The default accepts every component, and overrides may reject one. TuningRule compares
        /// GetCurrentValue with OnValue as exact strings, so both must use the same text, for
        /// example "1" and "01" count as different.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }
        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Initialization and validation. Must be called before any other method.
        /// </summary>
        /// <param name="ruleData">The rule data splitted.</param>
        public abstract void Initialize(string[] ruleData);

        /// <summary>
        /// Returns the current value. Can be a integer, string or boolean.
        /// </summary>
        /// <returns>Returns the current value of the registry key.</returns>
        public abstract string GetCurrentValue();

        /// <summary>
        /// Enables the registry key.
        /// </summary>
        public abstract bool TurnOn();

        /// <summary>
        /// Disables (or removes) the registry key.
        /// </summary>
        public abstract bool TurnOff();

        #endregion Public methods
    }
}
