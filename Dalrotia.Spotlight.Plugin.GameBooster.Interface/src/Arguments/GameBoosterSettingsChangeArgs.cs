namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Arguments;

    #endregion

    #region -GameBoosterSettingsChangeArgs Class-

    /// <summary>
    /// The GameBoosterSettingsChangeArgs Class, contains the list parameters for settings change.
    /// </summary>
    [Serializable]
    public class GameBoosterSettingsChangeArgs : DefaultArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the names of the settings.
        /// </summary>
        /// <value>
        /// An array of strings containing the names of the settings to be changed.
        /// </value>
        public String[] SettingNames { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the feature is in the ON state.
        /// </summary>
        /// <value>
        /// <c>true</c> if the feature is in the ON state; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsFeatureOn { get; set; }

        #endregion
    }

    #endregion
}
