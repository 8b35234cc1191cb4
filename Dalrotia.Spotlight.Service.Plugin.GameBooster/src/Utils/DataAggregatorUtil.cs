/*
 * Merges played games from storage with the whitelisted and blacklisted paths and the set of
 * running game paths into the single game list that is shown to clients.
 */
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Utils
{
    internal static class DataAggregatorUtil
    {
        /// <summary>
        /// Whitelisted paths not already among the played games (compared ignoring case) are added
        /// as new Game entries. Union also drops duplicates by Game's own equality, then games
        /// whose path is blacklisted are removed. For example, played {A}, whitelist {a, B} and
        /// blacklist {B}: "a" matches A, B is added and then removed, leaving only A.
        /// </summary>
        public static IList<Game> GetAggregatedGameInfo(List<Game> playedGamesInfo, List<string> whiteListedGames, List<string> blackListedGames, ISet<string> playInProgressGame)
        {
            var aggregatedPlayedGameInfo = new List<Game>(playedGamesInfo);

            var whiteListPlayedGameInfo = aggregatedPlayedGameInfo.Select(currentGame => currentGame.Path)
                                                                  .Where(currentGameName => whiteListedGames.Contains(currentGameName, StringComparer.OrdinalIgnoreCase))
                                                                  .ToList();

            var missingWhitelistedGameInfo = whiteListedGames.Except(whiteListPlayedGameInfo,StringComparer.OrdinalIgnoreCase)
                                                             .Select(gamePath => new Game(gamePath, ""))
                                                             .ToList();

            var filteredFinalGameList = aggregatedPlayedGameInfo.Union(missingWhitelistedGameInfo)
                                                               .Where(currentGame => !blackListedGames.Contains(currentGame.Path,StringComparer.OrdinalIgnoreCase))
                                                               .ToList();

            // Sets the flag on the Game objects themselves; for played games these are the
            // instances passed in, since the list copy holds the same references.
            filteredFinalGameList.ForEach(gameInfo => gameInfo.IsPlayInProgress = playInProgressGame.Contains(gameInfo.Path,StringComparer.OrdinalIgnoreCase));

            return filteredFinalGameList;
        }
    }
}
