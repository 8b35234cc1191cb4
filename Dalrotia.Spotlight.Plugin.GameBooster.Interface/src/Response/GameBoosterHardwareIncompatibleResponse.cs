namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Response;

    #endregion

    #region -GameBoosterHardwareIncompatibleResponse Class-

    /// <summary>
    /// The GameBoosterHardwareIncompatibleResponse Class, containing the hardware incompatibility reason.
    /// </summary>
    [Serializable]
    public class GameBoosterHardwareIncompatibleResponse : DefaultResponse
    {
        #region Properties

        /// <summary>
        /// Gets or sets the reason why the feature cannot be installed.
        /// </summary>
        /// <value>
        /// The reason why the feature cannot be installed.
        /// </value>
        public GameBoosterHardwareIncompatibleReason Reason { get; set; }

        #endregion
    }

    #endregion
}
