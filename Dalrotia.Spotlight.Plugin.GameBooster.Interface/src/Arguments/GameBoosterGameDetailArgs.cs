namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;

    #endregion

    #region -GameBoosterGameDetailArgs Class-

    /// <summary>
    /// The GameBoosterGameDetailArgs Class, contains the details about a game.
    /// </summary>
    [Serializable]
    public class GameBoosterGameDetailArgs : DefaultArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the game booster game detail.
        /// </summary>
        /// <value>
        /// The game booster game detail.
        /// </value>
        public Game GameBoosterGameDetail { get; set; }

        #endregion
    }

    #endregion
}
