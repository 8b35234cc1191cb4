/*
 * Defines three game lists, numbered 0 to 2; every later member is an alias that reuses one of
 * those three values.
 */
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
        DetectionBlacklist = 0,
        DetectionWhitelist = 1,
        TamperBlacklist = 2,
        /// <summary>
        /// Aliases equal their targets, so a switch cannot have case labels for both, and ToString
        /// on a shared value may return any of its names.
        /// </summary>
        GameDetectionBlackList = DetectionBlacklist,
        TamperBlackList = TamperBlacklist,
        Blacklist = DetectionBlacklist,
        Whitelist = DetectionWhitelist,
        UserTamperBlacklist = TamperBlacklist,
        ActiveGameWhiteList = DetectionWhitelist
    }

    #endregion
}
