namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;

    #endregion

    #region -GameBoosterEditGameArgs Class-

    /// <summary>
    /// The GameBoosterEditGameArgs Class, contains the parameters for game editing.
    /// </summary>
    [Serializable]
    public class GameBoosterEditGameArgs : DefaultArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the game information.
        /// </summary>
        /// <value>
        /// An object of type <see cref="Game"/> representing the game's information.
        /// </value>
        public Game GameInfo { get; set; }

        #endregion
    }

    #endregion
}
