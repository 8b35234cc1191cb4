namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response
{
    #region Using Directives

    using System;

    #endregion

    #region -GameBoosterHardwareIncompatibleReason Enum-

    /// <summary>
    /// Enumaration containing the reasons why the Game Booster feature cannot be installed.
    /// </summary>
    public enum GameBoosterHardwareIncompatibleReason
    {
        /// <summary>
        /// Unknown reason.
        /// </summary>
        Unknown,

        /// <summary>
        /// Everything is fine, don't stop install.
        /// </summary>
        None,

        /// <summary>
        /// Does not have enough active cores.
        /// </summary>
        TooFewCores,

        /// <summary>
        /// Has too many cores.
        /// </summary>
        TooManyCores,
        TooLittleMemory,
        CIN_SUCCESS,
        CIN_TOO_FEW_CPUS,
        CIN_TOO_MANY_CPUS,
        CIN_INVALID_PROCESS_ID
    }

    #endregion
}
