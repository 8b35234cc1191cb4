namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using Dalrotia.Spotlight.Common.Interface.Response;

    #endregion

    #region -GameBoosterGetGameListResponse Class-

    /// <summary>
    /// The GameBoosterGetGameListResponse Class, containing the list of games.
    /// </summary>
    [Serializable]
    public class GameBoosterGetGameListResponse : DefaultResponse
    {
        #region Properties

        /// <summary>
        /// Gets or sets the game list.
        /// </summary>
        /// <value>
        /// The list of games.
        /// </value>
        public IList<Game> Games { get; set; }

        #endregion
    }

    #endregion
}
