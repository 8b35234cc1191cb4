namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings
{
    #region Using Directives

    using System;

    #endregion

    #region -GameBoosterSwitchPowerPlan Enum-
    /// <summary>
    /// The GameBoosterSwitchPowerPlan Enum, defining the game booster power plan functionality.
    /// </summary>
    [Serializable]
    public enum GameBoosterSwitchPowerPlan
    {
        /// <summary>
        /// The command is not defined.
        /// </summary>
        Undefined,

        /// <summary>
        /// Deactivate the game boosted power plan.
        /// </summary>
        NoSwitch,

        /// <summary>
        /// Activate the game boosted power plan.
        /// </summary>
        Switch,
    }

    #endregion
}
