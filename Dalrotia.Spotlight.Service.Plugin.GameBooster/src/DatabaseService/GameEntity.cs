/*
 * Flat database record for a played game, converted to and from the Game response type. Game does
 * not carry Id: FromGame leaves it at 0 and ToGame drops it, so the database service copies it
 * from a matching stored record. FromGame returns null for a null game, which UpdateOrInsert turns
 * into a false result.
 */
using System;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using JetBrains.Annotations;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService
{
    internal class GameEntity
    {
        public static GameEntity FromGame([NotNull] Game game)
        {
            if (game == null) return null;

            return new GameEntity
            {
                Name = game.Name,
                Path = game.Path,
                IsOptimizationEnabled = game.IsOptimizationEnabled,
                SessionsPlayed = game.SessionsPlayed,
                SessionsOptimized = game.SessionsOptimized,
                LastPlayed = game.LastPlayed
            };
        }

        public Game ToGame() => new Game(Path)
        {
            Name = Name,
            IsOptimizationEnabled = IsOptimizationEnabled,
            SessionsPlayed = SessionsPlayed,
            SessionsOptimized = SessionsOptimized,
            LastPlayed = LastPlayed
        };


        public long Id { get; internal set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsOptimizationEnabled { get; set; }
        public int SessionsPlayed { get; set; }
        public int SessionsOptimized { get; set; }
        public DateTime LastPlayed { get; set; }
    }
}
