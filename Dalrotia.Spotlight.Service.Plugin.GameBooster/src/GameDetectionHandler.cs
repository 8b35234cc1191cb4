/*
 * Turns native game-detection callbacks into updates of the cached played-games list, database
 * records, telemetry and GameDetailsChanged events. GameDetected is handed to the native engine,
 * and each non-inactive callback is queued to the thread pool. There HandleGameDetection takes the
 * one-slot semaphore, builds a Game from the cached list, applies the start, active or exit
 * transition and collects the event to raise, which fires only after the semaphore is released.
 * Start must run before callbacks arrive, since it loads _playedGames and subscribes to database
 * change notifications, which update entries under the same semaphore. Stop unsubscribes and
 * clears the in-memory state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    /// <summary>
    /// Registered with the DryIoc container as the IGameDetectionHandler implementation.
    /// </summary>
    [ExportEx(typeof(IGameDetectionHandler))]
    internal sealed class GameDetectionHandler : IGameDetectionHandler, IDisposable
    {
        private readonly IGameBoosterServiceWrapper _serviceWrapper;
        private readonly Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings.IGameBoosterConfigurationFactory _configurationFactory;
        private readonly Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService.IGameBoosterDatabaseService _databaseService;
        private readonly ITelemetryServiceHost _telemetryService;
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GameDetectionHandler>(Component.GameBoosterHost);
        /// <summary>
        /// Events produced during one detection cycle, keyed by event name. It is filled under the
        /// semaphore and drained at the end of the same cycle, so it holds at most one entry at a
        /// time.
        /// </summary>
        private readonly IDictionary<string, object> _gameDetectionCycleEvents = new Dictionary<string, object>();
        /// <summary>
        /// Paths already counted as optimized during the current run of a game; this keeps
        /// SessionsOptimized from rising more than once per run.
        /// </summary>
        private readonly ISet<string> _optimizedGamePaths = new HashSet<string>();
        /// <summary>
        /// One-slot lock around the played-games list and the per-cycle state, shared by detection
        /// cycles, database change handling, Start and Stop.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Loaded from the database by Start and kept in step with successful saves and database
        /// change notifications.
        /// </summary>
        private List<Game> _playedGames;
        private bool _isStarted;

        /// <summary>
        /// Gains a path on each start event and loses it on exit or Stop.
        /// </summary>
        public ISet<string> CurrentlyPlayingGamePaths { get; } = new HashSet<string>();

        public GameDetectionHandler(
            Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings.IGameBoosterConfigurationFactory configurationFactory,
            ITelemetryServiceHost telemetryService,
            IGameBoosterServiceWrapper serviceWrapper,
            Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService.IGameBoosterDatabaseService databaseService,
            ITaskRunner taskRunner)
        {
            _configurationFactory = configurationFactory;
            _telemetryService = telemetryService;
            _serviceWrapper = serviceWrapper;
            _databaseService = databaseService;
            _taskRunner = taskRunner;

            // The delegate is created once and kept in the property, so every read returns the
            // same instance.
            GameDetected = OnGameDetected;
        }

        public GameDetectionCallback GameDetected { get; }

        public event EventHandler<GameBoosterGameDetailArgs> GameDetailsChanged;

        public void Start()
        {
            // Repeated calls are ignored, so the database handler is subscribed only once.
            if (_isStarted)
            {
                return;
            }

            _semaphore.WithLock(() => _playedGames = _databaseService.GetPlayedGames());

            _databaseService.GameChanged += OnGameChanged;
            _isStarted = true;
        }

        public void Stop()
        {
            if (!_isStarted)
            {
                return;
            }

            _databaseService.GameChanged -= OnGameChanged;
            // Clearing under the lock keeps this from interleaving with a detection cycle or
            // database update that is already running.
            _semaphore.WithLock(_playedGames.Clear);
            _optimizedGamePaths.Clear();
            CurrentlyPlayingGamePaths.Clear();
            _isStarted = false;
        }

        public void Dispose()
        {
            _semaphore?.Dispose();
        }

        private void OnGameDetected(IntPtr context,
                                    GameBoosterGameOptimizationState optimizationState,
                                    uint pid,
                                    ulong creatingTime,
                                    string imagePath,
                                    string gameTitle)
        {
            _logger.Verbose("Handling game detected callback for game {GameTitle}", gameTitle);

            // Inactive states produce no work; every other state returns at once to the native
            // caller and is handled on a thread-pool thread.
            if (optimizationState == GameBoosterGameOptimizationState.Inactive)
            {
                return;
            }

            _taskRunner.RunOnThreadPoolThread(async () =>
            {
                await HandleGameDetection(optimizationState, creatingTime, imagePath, gameTitle);
            });
        }

        private async Task HandleGameDetection(GameBoosterGameOptimizationState optimizationState,
                                               ulong creatingTime,
                                               string imagePath,
                                               string gameTitle)
        {
            List<KeyValuePair<string, object>> cycleEvents = null;
            // Lookup, state transition and the snapshot of this cycle's events happen in one
            // locked step, and the map is then cleared so the next cycle starts empty.
            await _semaphore.WithLockAsync(() =>
            {
                var game = GetGame(imagePath, gameTitle);
                OptimizeGame(game, optimizationState, creatingTime);
                cycleEvents = _gameDetectionCycleEvents.ToList();
                _gameDetectionCycleEvents.Clear();
            });

            // Raised after the lock is released, so subscribers run without holding the semaphore.
            FireGameDetectionCycleEvents(cycleEvents);
        }

        private Game GetGame(string imagePath, string gameTitle)
        {
            // The lookup key uses the title with any extension stripped, and the cached games are
            // matched with the Game == operator.
            var currentlyDetectedGame = new Game(imagePath, Path.GetFileNameWithoutExtension(gameTitle));

            var game = _playedGames.FirstOrDefault(g => g == currentlyDetectedGame);
            if (game == null)
            {
                _logger.Debug("OnGameDetected callback new game found {GameTitle}", gameTitle);
                // A game not in the cache is used as built and reported to telemetry as an
                // automatic games-list addition; it is stored only if a later handler saves it.
                game = currentlyDetectedGame;
                _telemetryService.GameBoosterGameListChanged(new TelemetryGameBoosterGameListChangedArgs
                {
                    ListType = GameListType.gameslist,
                    ChangeSource = GameListChangeSource.service,
                    ChangeType = GameListChangeType.automatic,
                    Items = new List<string> { game.Name }
                });
            }
            else
            {
                _logger.Debug("OnGameDetected callback handling game event {GameTitle}", gameTitle);
                // For a known game, a fresh object carries the raw title and the cached flags and
                // counters, so the handlers never mutate the cached entry; it is replaced only
                // through UpdatePlayedGames.
                game = new Game(imagePath, string.Empty)
                {
                    Name = gameTitle,
                    IsOptimizationEnabled = game.IsOptimizationEnabled,
                    LastPlayed = game.LastPlayed,
                    SessionsOptimized = game.SessionsOptimized,
                    SessionsPlayed = game.SessionsPlayed
                };
            }

            return game;
        }

        private void OptimizeGame(Game game, GameBoosterGameOptimizationState optimizationState, ulong creationTime)
        {
            switch (optimizationState)
            {
                case GameBoosterGameOptimizationState.Start:
                    // The native creation time is treated as a Windows FILETIME and converted to
                    // local time.
                    HandleGameOptimizationStart(game, DateTime.FromFileTime((long)creationTime));
                    break;

                case GameBoosterGameOptimizationState.Active:
                    HandleGameOptimizationActive(game);
                    break;

                case GameBoosterGameOptimizationState.Exit:
                    HandleGameOptimizationExit(game);
                    break;

                default:
                    _logger.Error("OnGameDetected callback ignored due to unknown GameBoosterGameOptimizationState");
                    break;
            }
        }

        private void HandleGameOptimizationStart(Game game, DateTime creationTime)
        {
            _logger.Verbose("Handling Game started event for game {Game} Creation Time: {CreationTime}",
                            game.Name,
                            creationTime);

            // A game with optimization disabled switches the engine to detection-only for its run;
            // the exit handler restores full mode.
            if (!game.IsOptimizationEnabled)
            {
                _logger.Debug("Set Detection Only for game {Game} Creation Time: {CreationTime} ",
                              game.Name,
                              creationTime);
                SetEngineMode(GameBoosterEnableLevel.DetectionOnly);
            }

            // LastPlayed comes from the process creation time rather than the current time, and
            // SessionsPlayed grows on every start event.
            game.LastPlayed = creationTime;
            game.SessionsPlayed++;
            game.IsPlayInProgress = true;
            // The cached list is updated only when the database write succeeded, which keeps the
            // two in step.
            if (SaveGame(game))
            {
                UpdatePlayedGames(game);
            }

            CurrentlyPlayingGamePaths.Add(game.Path);
            // Dictionary.Add works here because the cycle map is emptied at the end of each cycle,
            // so this key is never already present.
            _gameDetectionCycleEvents.Add(nameof(GameDetailsChanged), new GameBoosterGameDetailArgs { GameBoosterGameDetail = game });
        }

        private void HandleGameOptimizationActive(Game game)
        {
            _logger.Verbose("Handling Game Optimization for game {Game} image path {Path}", game.Name, game.Path);

            if (!game.IsOptimizationEnabled)
            {
                _logger.Debug("Game is not optimized for the {Game} with image path {Path}", game.Name, game.Path);
                return;
            }

            // Active callbacks can repeat during one run; only the first one for a path counts as
            // an optimized session and sends telemetry.
            if (_optimizedGamePaths.Contains(game.Path))
            {
                _logger.Debug("Game is already in optimized state {Game} image path {Path}", game.Name, game.Path);
                return;
            }

            _optimizedGamePaths.Add(game.Path);
            game.SessionsOptimized++;
            if (SaveGame(game))
            {
                UpdatePlayedGames(game);
            }

            SendGameOptimizedTelemetry(game);
        }

        private void HandleGameOptimizationExit(Game game)
        {
            _logger.Verbose("Handling Game exit event for game {Game} image path {Path}", game.Name, game.Path);
            // Full mode is restored on every exit, whether or not detection-only was set at start.
            SetEngineMode(GameBoosterEnableLevel.On);

            // Removing the path lets the next run of the same game count a new optimized session.
            _optimizedGamePaths.Remove(game.Path);
            // Exit writes nothing to the database; only the detail event carries IsPlayInProgress
            // as false.
            game.IsPlayInProgress = false;
            CurrentlyPlayingGamePaths.Remove(game.Path);
            _gameDetectionCycleEvents.Add(nameof(GameDetailsChanged), new GameBoosterGameDetailArgs { GameBoosterGameDetail = game });
        }

        private bool SaveGame(Game game)
        {
            _logger.Verbose("SaveGame Game: {Game}", game.Name);

            var database = _databaseService.UpdateOrInsert(game);

            if (!database)
            {
                _logger.Error("Manager is unable to store the Game data to the database");
            }

            return database;
        }

        private Maybe<Game> UpdatePlayedGames(Game game)
        {
            // Matches with the Game == operator. A new game is appended and Maybe.None returned,
            // while an existing entry is replaced and its previous value returned.
            var index = _playedGames.FindIndex(g => g == game);
            if (index < 0)
            {
                _logger.Verbose("UpdatePlayedGames new game {Game} is saved", game.Name);
                _playedGames.Add(game);
                return Maybe.None;
            }

            var oldGameData = _playedGames[index];
            _playedGames[index] = game;
            return oldGameData;
        }

        private void SendGameOptimizedTelemetry(Game game)
        {
            // The configuration is created for each telemetry event, so the reported targets
            // reflect the settings at that moment.
            var configuration = _configurationFactory.Create();
            _telemetryService.GameBoosterGameOptimized(new TelemetryGameBoosterGameOptimizedArgs
            {
                GameTitle = game.Name,
                OptimizationsCount = game.SessionsOptimized,
                OptimizationTargets = configuration.GetOptimizationTargets().ToList()
            });
        }

        private void FireGameDetectionCycleEvents(IEnumerable<KeyValuePair<string, object>> cycleEvents)
        {
            foreach (var argument in cycleEvents)
            {
                // Only the GameDetailsChanged key is known; any other key is logged and skipped.
                if (argument.Key == nameof(GameDetailsChanged))
                {
                    GameDetailsChanged?.Invoke(this, (GameBoosterGameDetailArgs)argument.Value);
                }
                else
                {
                    _logger.Error("FireGameDetectionCycleEvents key is empty or unknown");
                }
            }
        }

        private void SetEngineMode(GameBoosterEnableLevel mode)
        {
            _serviceWrapper.EnableSystemLevelEngine(mode);
        }

        private void OnGameChanged(object sender, DatabaseService.GameChangedArgs args)
        {
            // A database change replaces or adds the cached entry on a thread-pool thread, under
            // the same lock as detection cycles; the returned task goes to the task runner.
            _taskRunner.RunOnThreadPoolThread(() =>
            {
                return _semaphore.WithLockAsync(() => UpdatePlayedGames(args.Data));
            });
        }
    }
}
