namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using Dalrotia.Spotlight.Common.Interface.Response;

    #endregion

    #region -GameBoosterGetBuiltInWhitelistedAppsResponse Class-

    /// <summary>
    /// Serializable like the other responses. Apps is typed as an interface, so serializing this
    /// response also depends on the concrete collection assigned to it.
    /// </summary>
    [Serializable]
    public class GameBoosterGetBuiltInWhitelistedAppsResponse : DefaultResponse
    {
        #region Properties

        /// <summary>
        /// Gets or sets the collection of available game apps.
        /// </summary>
        /// <value>
        /// The collection of available built-in game apps.
        /// </value>
        public IEnumerable<String> Apps { get; set; }

        #endregion
    }
    #endregion
}
