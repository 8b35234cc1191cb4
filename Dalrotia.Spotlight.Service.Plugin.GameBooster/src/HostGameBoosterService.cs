/*
 * Hosts the game booster feature in the service process. It exposes on/off, availability,
 * hardware, game-list and whitelist operations to clients, and starts or stops the game booster
 * manager as sessions, licenses and the IsFeatureOn setting change. The constructor wires each
 * collaborator's events to handlers that either forward them to clients through SendEvent or
 * re-raise them on this class and on the provider. It also registers two delegates with the
 * provider so the provider can reach the manager's user-agent calls. Start checks availability, an
 * active session and the stored IsFeatureOn flag before starting the manager, while Stop checks
 * only availability. Game lists are string lists in the GameBooster settings, combined with the
 * played-games database when read.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.DatabaseService;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.Utils;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    /// <summary>
    /// Exported under three contracts so the container can hand it out as a session-change handler,
    /// as a managed service and as the game booster host.
    /// </summary>
    [ExportEx(typeof(ISessionChangedHandler))]
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(IGameBoosterServiceHost))]
    internal sealed class HostGameBoosterService : HostBaseService, ISessionChangedHandler, IGameBoosterServiceHost, IStartStoppable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostGameBoosterService>(Component.Components);

        private readonly IGameBoosterProvider _gameBoosterProvider;
        private readonly IGameDetectionHandler _gameDetectionHandler;
        private readonly IGameBoosterManager _gameBoosterManager;
        private readonly IGameBoosterDatabaseService _databaseService;
        private readonly ISettingsServiceHost _settingsService;
        private readonly IImpersonate _impersonate;

        public double Priority => 120d;

        public event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;
        public event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;
        public event EventHandler<GameBoosterGameDetailArgs> GameInfoDetailsChanged;
        protected override Type ClientServiceType { get { return typeof(IGameBoosterServiceClient); } }

        public HostGameBoosterService(IGameBoosterManager gameBoosterManager,
                                     ISettingsServiceHost settingsService,
                                     IHostCommunicationService communicationService,
                                     IGameBoosterDatabaseService databaseService,
                                     IGameBoosterProvider gameBoosterProvider,
                                     IGameDetectionHandler gameDetectionHandler,
                                     ILicenseProvider licenseProvider,
                                     IImpersonate impersonate) : base(communicationService)
        {
            _gameBoosterProvider = gameBoosterProvider;
            _gameDetectionHandler = gameDetectionHandler;
            _impersonate = impersonate;

            _settingsService = settingsService;
            _databaseService = databaseService;

            _gameBoosterManager = gameBoosterManager;
            // Subscribed for the lifetime of this instance; the handlers below re-raise manager
            // data and engine state to both the provider and this host's own events.
            _gameBoosterManager.ReceivedSystemAgentData += OnReceivedSystemAgentData;
            _gameBoosterManager.EngineStateChanged += OnEngineStateChanged;

            _gameDetectionHandler.GameDetailsChanged += OnGameDetailsChangedEvent;
            _gameBoosterProvider.GameBoosterSettingChanged += OnGameBoosterSettingChanged;

            // Any license change reruns Start, which re-checks availability, the active session
            // and IsFeatureOn. This handler calls only Start, never Stop.
            licenseProvider.LicenseChanged += (sender, e) => Start();
            // Done in the constructor so the provider can route user-agent connection status and
            // data to the manager as soon as the host exists.
            RegisterProviderDelegates();
        }

        /// <summary>
        /// Logon and unlock go through Start, so a feature that is switched off stays stopped after
        /// unlocking. Logoff and lock stop the manager, and all other reasons are ignored.
        /// </summary>
        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            _logger.Debug("Handling session change Reason: {Reason}, SessionId: {SessionId}", reason, sessionId);
            switch (reason)
            {
                case SessionChangeReason.SessionLogon:
                case SessionChangeReason.SessionUnlock:
                    Start();
                    break;
                case SessionChangeReason.SessionLogoff:
                case SessionChangeReason.SessionLock:
                    Stop();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The bool result is wrapped in DefaultResponse&lt;bool&gt; but returned as the base type,
        /// so a caller must cast to read it.
        /// </summary>
        public DefaultResponse TurnOnFeature()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.TurnOnGameBooster());
        }

        public DefaultResponse TurnOffFeature()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.TurnOffGameBooster());
        }

        /// <summary>
        /// Also the first gate in Start and Stop: when the provider reports the feature
        /// unavailable, neither method touches the manager.
        /// </summary>
        public DefaultResponse<bool> IsFeatureAvailable()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.IsFeatureAvailable());
        }

        public DefaultResponse<bool> IsFeatureOn()
        {
            return new DefaultResponse<bool>(_gameBoosterProvider.IsFeatureOn());
        }

        public GameBoosterHardwareIncompatibleResponse GetHardwareIncompatibilityReason()
        {
            return new GameBoosterHardwareIncompatibleResponse
            {
                Reason = _gameBoosterManager.GetHardwareIncompatibilityReason()
            };
        }

        /// <summary>
        /// Always reports Success; an empty app list is still a successful answer.
        /// </summary>
        public GameBoosterGetBuiltInWhitelistedAppsResponse GetBuiltInWhitelistedApps()
        {
            return new GameBoosterGetBuiltInWhitelistedAppsResponse
            {
                Response = Common.Interface.Response.EResponse.Success,
                Apps = _gameBoosterManager.GetBuiltInWhitelistedApps()
            };
        }

        /// <summary>
        /// Combines the two settings lists, the played-games database and the paths currently being
        /// played through DataAggregatorUtil, then keeps only games whose file is still on disk.
        /// </summary>
        public GameBoosterGetGameListResponse GetGameList()
        {
            var whiteListedGames = _settingsService.GetSetting<List<string>>(new GetSettingArgs { Name = "DetectionWhitelist", SettingsProviderKey = "GameBooster" }).Value;
            var blackListedGames = _settingsService.GetSetting<List<string>>(new GetSettingArgs { Name = "DetectionBlacklist", SettingsProviderKey = "GameBooster" }).Value;
            var playedGamesInfo = _databaseService.GetPlayedGames();
            var playInProgressGame = _gameDetectionHandler.CurrentlyPlayingGamePaths;
            var aggregatedGameList = DataAggregatorUtil.GetAggregatedGameInfo(playedGamesInfo, whiteListedGames, blackListedGames, playInProgressGame);
            // File.Exists is false for missing files and for null or invalid paths. Games whose
            // executable is gone disappear from the response but stay in settings and in the
            // database.
            var filteredGameList = aggregatedGameList.Where(gameInfo => System.IO.File.Exists(gameInfo.Path)).ToList();
            var response = new GameBoosterGetGameListResponse()
            {
                Games = filteredGameList,
                Response = Dalrotia.Spotlight.Common.Interface.Response.EResponse.Success
            };
            return response;
        }


        /// <summary>
        /// The order matters: the path is first removed from the blacklist so it never sits on both
        /// lists, and a failure there returns before anything is saved. After the whitelist is
        /// saved, a database row is added only when the game is not already among the played games.
        /// When the game already exists, the response is the whitelist save result.
        /// </summary>
        public DefaultResponse AddGameToWhiteList(GameBoosterAddGameArgs args)
        {
            _logger.Verbose("Add game to whitelist path: {Path}", args.Path);
            var response = RemoveGameFromBlackList(new GameBoosterRemoveGameArgs() { Path = args.Path });
            if (response.Response != Common.Interface.Response.EResponse.Success)
            {
                return response;
            }
            response = SaveToList("DetectionWhitelist", args.Path);
            if (response.Response != Common.Interface.Response.EResponse.Success)
            {
                _logger.Error("Save to settings failed for game path: {Path}", args.Path);
                return response;
            }

            // The Contains check below depends on how Game defines equality for an entry built
            // with only a path.
            var newGame = new Game(args.Path, "");
            var playedGames = _databaseService.GetPlayedGames();
            if (!playedGames.Contains(newGame))
            {
                response = _databaseService.UpdateOrInsert(newGame) ? new DefaultResponse { Response = Common.Interface.Response.EResponse.Success } : new DefaultResponse { Response = Common.Interface.Response.EResponse.Failure };
            }
            return response;
        }

        /// <summary>
        /// Upserts the given game as is. A failed write is reported as DatabaseError, whereas
        /// AddGameToWhiteList reports Failure for the same case.
        /// </summary>
        public DefaultResponse EditGame(GameBoosterEditGameArgs args)
        {
            _logger.Verbose("Edit game {Game}", args.GameInfo.Name);
            var gameInfo = args.GameInfo;
            var result = _databaseService.UpdateOrInsert(gameInfo);
            return new DefaultResponse
            {
                Response = result ? Common.Interface.Response.EResponse.Success : Common.Interface.Response.EResponse.DatabaseError
            };
        }

        /// <summary>
        /// Three checks run in order and each can return early: feature availability, an active
        /// user session, then the stored IsFeatureOn flag. The manager starts only if all three
        /// pass.
        /// </summary>
        public void Start()
        {
            if (!IsFeatureAvailable().Data)
            {
                _logger.Debug("GameBoosterManager not started as feature not integrated");
                return;
            }

            // With no active session the manager stays stopped; a later logon or unlock calls
            // Start again.
            if (!_impersonate.GetActiveSessionId().HasValue())
            {
                _logger.Debug("Skip starting Game Booster since no active session is detected");
                return;
            }

            _logger.Verbose("Starting GameBoosterManager");
            var response = _settingsService.GetSetting<bool>(new GetSettingArgs { Name = "IsFeatureOn", SettingsProviderKey = "GameBooster" });
            // Only Failure is treated as an error. Any other response code falls through, and its
            // Value decides whether the manager starts.
            if (response.Response == Common.Interface.Response.EResponse.Failure)
            {
                _logger.Error("GameBoosterManager not started as fetching feature status failed");
                return;
            }
            if (response.Value)
            {
                _gameBoosterManager.Start();
            }
            else
            {
                _logger.Debug("Ignoring manager start, as feature is currently off");
            }
        }


        /// <summary>
        /// Unlike Start, it ignores the IsFeatureOn setting and the session state, so lock, logoff
        /// or a feature-off change stops the manager whenever the feature is available.
        /// </summary>
        public void Stop()
        {
            _logger.Verbose("Stopping GameBoosterManager");
            var response = IsFeatureAvailable();
            if (!response.Data)
            {
                _logger.Debug("Skip stopping GameBoosterManager, since feature not integrated");
                return;
            }
            _gameBoosterManager.Stop();
        }

        /// <summary>
        /// Appends a path to a named settings list unless it is already present, ignoring case. The
        /// stored list is copied first, so it is modified only through SetSetting. For example,
        /// adding "c:\games\a.exe" when "C:\Games\A.EXE" is stored returns Success without writing.
        /// </summary>
        private DefaultResponse SaveToList(string listName, string pathValue)
        {
            var currentListValue = new List<string>(_settingsService.GetSetting<List<string>>(new GetSettingArgs { Name = listName, SettingsProviderKey = "GameBooster" }).Value);
            if (currentListValue.Contains(pathValue, StringComparer.OrdinalIgnoreCase))
            {
                return new DefaultResponse { Response = Common.Interface.Response.EResponse.Success };
            }

            currentListValue.Add(pathValue);
            return _settingsService.SetSetting(new SetSettingArgs<List<string>> { Name = listName, Value = currentListValue, SettingsProviderKey = "GameBooster" });
        }

        private DefaultResponse RemoveGameFromBlackList(GameBoosterRemoveGameArgs args)
        {
            _logger.Verbose("Remove game {Game} from black list", args.Path);
            return RemoveFromList("DetectionBlacklist", args.Path);
        }

        /// <summary>
        /// Removes only the first case-insensitive match, found by FindIndex. A path that is not in
        /// the list returns Success without writing, which lets AddGameToWhiteList continue.
        /// </summary>
        private DefaultResponse RemoveFromList(string listName, string pathValue)
        {
            var currentListValue = _settingsService.GetSetting<List<string>>(new GetSettingArgs { Name = listName, SettingsProviderKey = "GameBooster" }).Value;
            var currentGameIndex = currentListValue.FindIndex(currentGamePath => string.Equals(currentGamePath, pathValue, StringComparison.OrdinalIgnoreCase));
            if (currentGameIndex == -1)
            {
                return new DefaultResponse { Response = Common.Interface.Response.EResponse.Success };
            }

            currentListValue.RemoveAt(currentGameIndex);
            return _settingsService.SetSetting(new SetSettingArgs<List<string>> { Name = listName, Value = currentListValue, SettingsProviderKey = "GameBooster" });
        }

        private void UpdateToList(string listName, string oldGamePath, string newGamePath)
        {
            var currentListValue = _settingsService.GetSetting<List<string>>(new GetSettingArgs { Name = listName, SettingsProviderKey = "GameBooster" }).Value;
            if (currentListValue == null || !currentListValue.Any())
            {
                _logger.Error("The registry value of {ListName} is null", listName);
                return;
            }

            var currentListItemIndex = currentListValue.FindIndex(currentRegistryItem => string.Equals(currentRegistryItem, oldGamePath, StringComparison.OrdinalIgnoreCase));
            if (currentListItemIndex == -1)
            {
                _logger.Verbose("No game path {OldGamePath} matches the newly updated Game {NewGamePath}", oldGamePath, newGamePath);
                return;
            }

            currentListValue[currentListItemIndex] = newGamePath;
            _settingsService.SetSetting(new SetSettingArgs<List<string>> { Name = listName, Value = currentListValue, SettingsProviderKey = "GameBooster" });
        }

        /// <summary>
        /// Forwards game detail changes to connected clients through the base SendEvent, using the
        /// name of GameInfoDetailsChanged as the event identifier.
        /// </summary>
        private void OnGameDetailsChangedEvent(object sender, GameBoosterGameDetailArgs eventData)
        {
            SendEvent(nameof(GameInfoDetailsChanged), eventData);
        }

        /// <summary>
        /// Handed to the provider as a delegate. It unpacks the args into the manager call and
        /// returns the manager's bool unchanged.
        /// </summary>
        private bool NotifyUserAgentConnectionStatus(GameBoosterConnectionStatusArgs args)
        {
            return _gameBoosterManager.NotifyUserAgentConnectionStatus(args.UserProcessId, args.ConnectionStatus);
        }

        /// <summary>
        /// Same pattern as the connection-status delegate, passing the process id, data and size
        /// straight to the manager.
        /// </summary>
        private bool SendUserAgentData(GameBoosterNotifyAgentArgs args)
        {
            return _gameBoosterManager.SendUserAgentData(args.UserProcessId, args.Data, args.Size);
        }

        private void RegisterProviderDelegates()
        {
            _gameBoosterProvider.RegisterNotifyUserAgentConnectionStatusDelegate(NotifyUserAgentConnectionStatus);
            _gameBoosterProvider.RegisterSendUserAgentDataDelegate(SendUserAgentData);
        }

        /// <summary>
        /// A change that includes IsFeatureOn only starts or stops the manager and returns. For
        /// example, SettingNames {IsFeatureOn, OptimizePowerPlan} with IsFeatureOn true calls Start
        /// and skips ApplyConfiguration.
        /// </summary>
        private void OnGameBoosterSettingChanged(object sender, GameBoosterSettingsChangeArgs args)
        {
            _logger.Verbose("Received GameBooster settings changed event");
            if (args.SettingNames.Contains("IsFeatureOn"))
            {
                _logger.Debug("GameBooster feature on value changed");
                if (args.IsFeatureOn)
                {
                    Start();
                }
                else
                {
                    Stop();
                }
                return;
            }
            _gameBoosterManager.ApplyConfiguration(args.SettingNames);
        }

        /// <summary>
        /// Re-raises first through the provider, then on this host's event, keeping the original
        /// sender.
        /// </summary>
        private void OnReceivedSystemAgentData(object sender, GameBoosterNotifyAgentArgs data)
        {
            _gameBoosterProvider.RaiseReceivedSystemAgentData(data);
            ReceivedSystemAgentData?.Invoke(sender, data);
        }

        private void OnEngineStateChanged(object sender, GameBoosterEngineStateChangedArgs data)
        {
            _gameBoosterProvider.RaiseEngineStateChanged(data);
            EngineStateChanged?.Invoke(sender, data);
        }
    }
}
