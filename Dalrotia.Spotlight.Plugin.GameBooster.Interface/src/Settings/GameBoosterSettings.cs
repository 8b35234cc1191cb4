namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings
{
    #region Using Directives

    using System;

    #endregion

    #region -GameBoosterSettings Class-

    /// <summary>
    /// The GameBoosterSettings Class, containing the game optimization settings.
    /// </summary>
    [Serializable]
    public class GameBoosterSettings
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the restricted processes list will be applied for the current user.
        /// </summary>
        /// <value>
        /// <c>true</c> if the restricted processes list will be applied for the current user; otherwise, <c>false</c>.
        /// </value>
        public Boolean RestrictUserProcesses { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the restricted processes list will be applied for the system within the current user's session.
        /// </summary>
        /// <value>
        /// <c>true</c> if the restricted processes list will be applied for the system within the current user's session; otherwise, <c>false</c>.
        /// </value>
        public Boolean RestrictSystemProcesses { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the game mode power plan will be used by the computer during its normal operation.
        /// </summary>
        /// <value>
        /// <c>true</c> if the game mode power plan will be used by the computer during its normal operation; otherwise, <c>false</c>.
        /// </value>
        public Boolean OptimizePowerPlan { get; set; }

        /// <summary>
        /// Gets or sets the name of the game booster power plan.
        /// </summary>
        /// <value>
        /// A string representing the name of the game booster power plan.
        /// </value>
        public String PowerPlanName { get; set; }

        /// <summary>
        /// Gets or sets the description of the game booster power plan.
        /// </summary>
        /// <value>
        /// A string representing the description of the game booster power plan.
        /// </value>
        public String PowerPlanDescription { get; set; }

        #endregion
    }

    #endregion
}
