namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Arguments;

    #endregion

    #region -GameBoosterAddGameArgs Class-

    /// <summary>
    /// The GameBoosterAddGameArgs Class, contains the list parameters for game add.
    /// </summary>
    [Serializable]
    public class GameBoosterAddGameArgs : DefaultArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// A <see cref="String"/> representing the path of the game to add to the list.
        /// </value>
        public String Path { get; set; }

        #endregion
    }

    #endregion
}
