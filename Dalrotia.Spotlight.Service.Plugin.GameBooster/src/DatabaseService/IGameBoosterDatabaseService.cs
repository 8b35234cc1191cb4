/*
 * Contract for reading all played games and writing one game, with GameChanged raised after a
 * successful write.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService
{
    internal interface IGameBoosterDatabaseService
    {
        event EventHandler<GameChangedArgs> GameChanged;

        List<Game> GetPlayedGames();
        bool UpdateOrInsert(Game game);
    }
}
