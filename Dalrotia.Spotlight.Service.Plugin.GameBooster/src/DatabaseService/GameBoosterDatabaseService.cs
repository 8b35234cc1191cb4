/*
 * Keeps the games the user has played in a database file under the active session's local
 * application data folder, and raises GameChanged after each successful write. Each public call
 * builds the file path, opens a fresh database service through the factory, works on the
 * PlayedGames collection and disposes the service when its using block ends. UpdateOrInsert first
 * looks for a stored entity matching the incoming game and reuses its Id, so the store updates
 * that record instead of adding a second one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService
{
    [ExportEx(typeof(IGameBoosterDatabaseService))]
    internal sealed class GameBoosterDatabaseService : IGameBoosterDatabaseService
    {
        private const string DatabaseFilename = "GameBooster.db";
        private const string TableNamePlayedGames = "PlayedGames";
        private readonly IImpersonate _impersonate;
        private readonly IUserModeHelperBackend _userModeHelper;
        private readonly IDatabaseServiceFactory _databaseServiceFactory;

        public event EventHandler<GameChangedArgs> GameChanged;

        public GameBoosterDatabaseService( IImpersonate impersonate,
                                           IUserModeHelperBackend userModeHelper,
                                           IDatabaseServiceFactory databaseServiceFactory )
        {
            _impersonate = impersonate;
            _userModeHelper = userModeHelper;
            _databaseServiceFactory = databaseServiceFactory;
        }

        public List<Game> GetPlayedGames()
        {
            using (var dbService = GetDatabaseService())
            {
                var games = dbService.GetCollection<GameEntity>(TableNamePlayedGames);
                // ToList runs inside the using block, so every entity is read before the database
                // service is disposed.
                return games.Select(entity => entity.ToGame()).ToList();
            }
        }

        public bool UpdateOrInsert(Game game)
        {
            using (var dbService = GetDatabaseService())
            {
                var entity = GameEntity.FromGame(game);
                if (entity == null) return false;

                GameEntity existingEntity;
                // When a match exists, its Id is copied, so the store updates that record.
                // Otherwise Id stays at its default, the entity is inserted, and existingEntity
                // remains null, which later sets IsNew.
                if (GetExistingGameIfPresent(dbService, game).TryGetValue(out existingEntity))
                    entity.Id = existingEntity.Id;

                var operationStatus = dbService.UpdateOrInsert(TableNamePlayedGames, entity);
                if (operationStatus)
                {
                    // The event carries the caller's Game, not the stored entity, and fires only
                    // when the store reports success.
                    GameChanged?.Invoke(this, new GameChangedArgs{Data = game, IsNew = existingEntity == null });
                }

                return operationStatus;
            }
        }

        private IDatabaseService GetDatabaseService()
        {
            var databasePath = GetDatabasePath();
            return _databaseServiceFactory.CreateDatabaseService(databasePath, false);
        }

        private string GetDatabasePath()
        {
            // SessionId must be set before the variable is expanded so that %localappdata%
            // resolves for the active session's user; with no active session the default value is
            // cast and used.
            _userModeHelper.SessionId = (int) _impersonate.GetActiveSessionId().ValueOrDefault();
            return Path.Combine( _userModeHelper.GetEnvironmentVar("%localappdata%"),
                                 ProductDefinitions.CompanyName,
                                 ProductDefinitions.ProductName,
                                 DatabaseFilename);
        }

        private Maybe<GameEntity> GetExistingGameIfPresent(IDatabaseService dbService, Game newGame)
        {
            var games = dbService.GetCollection<GameEntity>(TableNamePlayedGames);
            return games.Find(currentEntity => currentEntity.ToGame() == newGame);
        }
    }
}
