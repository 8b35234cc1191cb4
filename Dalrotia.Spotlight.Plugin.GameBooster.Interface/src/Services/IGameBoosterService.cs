namespace Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services
{
    #region Using Directives

    using System;

    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;

    #endregion

    #region -IGameBoosterService Interface-

    /// <summary>
    /// IGameBooster service is the internal implementation for the game booster service.
    /// </summary>
    public interface IGameBoosterService
    {
        #region Events

        /// <summary>
        /// Occurs when a game's information has changed.
        /// </summary>
        event EventHandler<GameBoosterGameDetailArgs> GameInfoDetailsChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Turns on game booster.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result.
        /// </returns>
        DefaultResponse TurnOnFeature();

        /// <summary>
        /// Turns off game booster.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result.
        /// </returns>
        DefaultResponse TurnOffFeature();

        /// <summary>
        /// Add a new game to the white list.
        /// </summary>
        /// <param name="args">The args containing the path to the new game executable.</param>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result.
        /// </returns>
        DefaultResponse AddGameToWhiteList(GameBoosterAddGameArgs args);

        /// <summary>
        /// Edit game information.
        /// </summary>
        /// <param name="args">The args containing the game information: file path is not editable.</param>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result.
        /// </returns>
        DefaultResponse EditGame(GameBoosterEditGameArgs args);

        /// <summary>
        /// Check if this device dependencies allow the feature to function.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result with a value of type <see cref="Boolean"/> that is <c>true</c> if the feature can function on this device; otherwise, <c>false</c>.
        /// </returns>
        DefaultResponse<Boolean> IsFeatureAvailable();

        /// <summary>
        /// Check if the feature is on.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="DefaultResponse"/> containing the operation result with a value of type <see cref="Boolean"/> that is <c>true</c> if the feature is on; otherwise, <c>false</c>.
        /// </returns>
        DefaultResponse<Boolean> IsFeatureOn();

        /// <summary>
        /// Gets the hardware incompatibility reason why the feature cannot be installed.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="GameBoosterHardwareIncompatibleResponse"/> containing the operation result.
        /// </returns>
        GameBoosterHardwareIncompatibleResponse GetHardwareIncompatibilityReason();

        /// <summary>
        /// Gets the list containing the games.
        /// </summary>
        /// <returns>
        /// An object of type <see cref="GameBoosterGetGameListResponse"/> containing the operation result.
        /// </returns>
        GameBoosterGetGameListResponse GetGameList();

        /// <summary>
        /// Gets the built in white listed apps.
        /// </summary>
        /// <returns>
        /// A <see cref="GameBoosterGetBuiltInWhitelistedAppsResponse"/> containing the collection of built-in white listed game apps.
        /// </returns>
        GameBoosterGetBuiltInWhitelistedAppsResponse GetBuiltInWhitelistedApps();

        #endregion
    }

    #endregion
}
