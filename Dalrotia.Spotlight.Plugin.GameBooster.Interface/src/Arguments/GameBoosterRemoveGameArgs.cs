namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Arguments;

    #endregion

    #region -GameBoosterRemoveGameArgs Class-

    /// <summary>
    /// The GameBoosterRemoveGameArgs Class, contains the list parameters for game removal.
    /// </summary>
    [Serializable]
    public class GameBoosterRemoveGameArgs : DefaultArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// A <see cref="String"/> representing the path of the game to remove from the list.
        /// </value>
        public String Path { get; set; }

        #endregion
    }

    #endregion
}
