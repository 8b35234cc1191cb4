namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments
{
    #region Using Directives

    using System;

    #endregion

    #region -GameBoosterListType Enum-

    /// <summary>
    /// The GameBoosterListType Enum, defining the list type.
    /// </summary>
    public enum GameBoosterListType
    {
        /// <summary>
        /// Explicit values pin each member's number, so reordering the members leaves stored values
        /// unchanged.
        /// </summary>
        GameDetectionBlackList = 0,
        DetectionWhitelist = 1,
        TamperBlackList = 2,
        Blacklist,
        Whitelist,
        UserTamperBlacklist,
        ActiveGameWhiteList
    }

    #endregion
}
