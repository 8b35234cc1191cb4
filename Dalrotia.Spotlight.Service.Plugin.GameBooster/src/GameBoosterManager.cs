/*
 * Drives a native game-boosting engine through a service wrapper. Start fetches the internal
 * tamper blacklist once, initializes the system-level engine, pushes settings and game lists,
 * enables the engine, and then subscribes to process creation and exit events, which are forwarded
 * to the wrapper with a resolved executable path. ApplyConfiguration, Start and Stop share
 * _managerLock and the engine state, and Stop clears the cached init result so a later Start
 * retries. The engine calls back through delegates held in fields: its log lines become Serilog
 * events, and its binary payloads become base64 data raised on ReceivedSystemAgentData.
 */
namespace Dalrotia.Spotlight.Service.Plugin.GameBooster
{
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Dalrotia.Spotlight.Service.Core.ProcessMonitor;
    using Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings;
    using DryIocAttributes;
    using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// GameBoosterManager manages the operations of Game Booster Engine
    /// </summary>
    [ExportEx(typeof(IGameBoosterManager))]
    internal sealed class GameBoosterManager : IGameBoosterManager, IGameBoosterCallbackContext
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<GameBoosterManager>();
        /// <summary>
        /// Tagged with the SystemAgent component and used only to write log lines forwarded from
        /// the engine, so they can be filtered apart from the manager's own messages.
        /// </summary>
        private readonly Serilog.ILogger _gameBoosterSdkLogger = LoggerFactory.GetLogger<GameBoosterManager>(Common.Utils.Logging.Component.SystemAgent);

        /// <summary>
        /// Lock for updating Config
        /// </summary>
        private readonly object _managerLock = new object();

        /// <summary>
        /// Stores SDK initialization result,
        /// Maintained as a field to avoid repeated init attempt in same service instance when there are errors (like too many cpu)
        /// </summary>
        private GameBoosterSystemLevelInitError? _initResult;

        /// <summary>
        /// Stores filenames of predefined whitelisted applications of GameBooster
        /// Added in here to only read this information once from GameBooster SDK
        /// </summary>
        private ICollection<string> _builtInWhitelistedApps = new List<string>();

        /// <summary>
        /// Stores built in internal blacklist.
        /// Service won't start till this list is retrieved, hence will not be unset after its first retrieval To reduce rpc calls
        /// </summary>
        private ISet<string> _internalTamperBlacklist = null;

        private readonly IGameBoosterConfigurationFactory _configurationFactory;
        private readonly IGameBoosterServiceWrapper _serviceWrapper;
        private readonly IGameDetectionHandler _gameDetectionHandler;
        private readonly IInternalTamperListProvider _internalTamperListProvider;
        private readonly IProcessMonitor _processMonitor;

        /// <summary>
        /// Process id of the single user agent currently registered as connected; 0 means none.
        /// Only NotifyUserAgentConnectionStatus changes it.
        /// </summary>
        private uint _clientProcessId = 0;
        private readonly SendDataCallback _sendDataCallback;
        private readonly LogWriteCallback _logWriteCallback;

        public GameBoosterManager(IGameBoosterConfigurationFactory configurationFactory, IGameBoosterServiceWrapper serviceWrapper,
                                  IGameDetectionHandler gameDetectionHandler, IInternalTamperListProvider internalTamperListProvider, IProcessMonitor processMonitor)
        {
            _configurationFactory = configurationFactory;
            _serviceWrapper = serviceWrapper;
            _gameDetectionHandler = gameDetectionHandler;
            _internalTamperListProvider = internalTamperListProvider;
            _processMonitor = processMonitor;
            // Holding the callbacks in fields means GetSendDataCallback and GetLogWriteCallback
            // always hand out the same delegate instances, and those instances stay alive as long
            // as the manager does.
            _sendDataCallback = OnSendDataCallback;
            _logWriteCallback = OnLogWriteCallback;
        }

        /// <inheritdoc cref="IGameBoosterManager.EngineStateChanged"/>
        public event EventHandler<GameBoosterEngineStateChangedArgs> EngineStateChanged;

        /// <inheritdoc cref="IGameBoosterManager.ReceivedSystemAgentData"/>
        public event EventHandler<GameBoosterNotifyAgentArgs> ReceivedSystemAgentData;

        /// <summary>
        /// Indicates whether the Game Booster Engine is running or not
        /// </summary>
        public bool IsRunning => _engineState == GameBoosterEngineState.Started;

        /// <summary>
        /// Stores engine running state
        /// </summary>
        private GameBoosterEngineState _engineState = GameBoosterEngineState.Stopped;

        /// <summary>
        /// Updates updated config settings to Game Booster engine
        /// </summary>
        /// <param name="configKeys">Names of modified of settings</param>
        public void ApplyConfiguration(string[] configKeys)
        {
            _logger.Verbose("Updating game booster configuration lists and wrapper");
            lock (_managerLock)
            {
                // While stopped, nothing is pushed, because Initialize reads a fresh configuration
                // on the next Start anyway.
                if (_engineState != GameBoosterEngineState.Started)
                {
                    _logger.Debug("Update game booster config is ignored, as engine is not started yet");
                    return;
                }

                if (configKeys == null || configKeys.Length == 0)
                {
                    _logger.Error("Update game booster config is ignored, due to invalid config");
                    return;
                }

                // Builds a fresh configuration snapshot; both the settings and every list below
                // are read from this one object.
                var GameBoosterConfiguration = _configurationFactory.Create();
                // Array.Find returns the first matching key or null, so a non-empty result means
                // at least one of the three setting keys changed and the whole Settings object is
                // pushed once.
                if (!string.IsNullOrEmpty(Array.Find(configKeys, name => name == "RestrictSystemProcesses" || name == "RestrictUserProcesses" || name == "OptimizePowerPlan")))
                {
                    _serviceWrapper.SetConfiguration(GameBoosterConfiguration.Settings);
                    _logger.Verbose("Updated game booster configuration applied to wrapper");
                }

                foreach (var configKey in configKeys)
                {
                    // Only keys that parse as a list type name update a list; other keys are
                    // skipped here. For example, keys {"OptimizePowerPlan", "Whitelist"} push the
                    // settings once and then replace the detection whitelist.
                    if (Enum.TryParse(configKey, out GameBoosterListType listType))
                    {
                        UpdateGameList(listType, GameBoosterConfiguration.GameLists[listType]);
                    }
                }
            }
        }

        /// <summary>
        /// For receiving Logs from SDK.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="logMessage"></param>
        /// <param name="verbosity"></param>
        public void OnLogWriteCallback(IntPtr context, string logMessage, GameBoosterLogVerbosity verbosity)
        {
            // Starts as None so that verbosity values other than the three handled below write
            // nothing. Info maps to Verbose, so engine info lines appear only when verbose logging
            // is enabled.
            var res = Maybe<Serilog.Events.LogEventLevel>.None;
            switch (verbosity)
            {
                case GameBoosterLogVerbosity.Error:
                    res = Serilog.Events.LogEventLevel.Error;
                    break;
                case GameBoosterLogVerbosity.Info:
                    res = Serilog.Events.LogEventLevel.Verbose;
                    break;
                case GameBoosterLogVerbosity.Warning:
                    res = Serilog.Events.LogEventLevel.Warning;
                    break;
            }

            res.MatchSome(level => _gameBoosterSdkLogger.Write(level, "{LogMessage}", logMessage));
        }

        /// <summary>
        /// For receiving system agent data from SDK.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="pid"></param>
        /// <param name="data"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public bool OnSendDataCallback(IntPtr context, uint pid, IntPtr data, uint size)
        {
            string base64Data;
            try
            {
                // Copies size bytes from the native pointer into a managed array. Any failure in
                // allocation, the int cast or the copy lands in the catch and is reported to the
                // engine as false.
                var plainData = new byte[size];
                Marshal.Copy(data, plainData, 0, (int)size);
                base64Data = Convert.ToBase64String(plainData);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, nameof(OnSendDataCallback) + " method Failed");
                return false;
            }

            // A size of 0 yields an empty base64 string, so an empty payload returns false without
            // raising the event.
            if (string.IsNullOrEmpty(base64Data))
            {
                _logger.Warning(nameof(OnSendDataCallback) + " null or empty data");
                return false;
            }

            // Raised synchronously on the caller's thread. With no subscribers the data is
            // dropped, but true is still returned.
            ReceivedSystemAgentData?.Invoke(this, new GameBoosterNotifyAgentArgs() { UserProcessId = pid, Data = base64Data, Size = size });
            return true;
        }

        /// <inheritdoc cref="IGameBoosterManager.Start"/>
        public bool Start()
        {
            _logger.Verbose("Game booster engine starting");
            lock (_managerLock)
            {
                // Reaching Started implies _initResult is None, so this guard also prevents
                // subscribing the process handlers twice.
                if (_engineState == GameBoosterEngineState.Started && _initResult == GameBoosterSystemLevelInitError.None)
                {
                    _logger.Verbose("Service is already initialized");
                    return true;
                }

                // CPU-count failures are cached in _initResult. Stop clears that field only from
                // the Started state, so once cached these failures block every later Start for the
                // life of the manager.
                if (_initResult == GameBoosterSystemLevelInitError.TooFewCPUCores ||
                    _initResult == GameBoosterSystemLevelInitError.TooManyCPUCores)
                {
                    _logger.Verbose("Too few/many CPU cores, won't try to start again");
                    return false;
                }

                // Internal list fetching has to be done only once at the start of engine to avoid error while fetching info from SDK
                if (_internalTamperBlacklist == null)
                {
                    // If the provider yields no value, the field stays null, the check below fails
                    // this Start, and the next Start asks the provider again.
                    _internalTamperBlacklist = _internalTamperListProvider.Get().ValueOrDefault();
                }

                if (_internalTamperBlacklist == null)
                {
                    _logger.Error("Error while reading internal tamper black list");
                    SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
                    return false;
                }

                _logger.Verbose("Starting Game booster engine");
                // Sets _initResult and, on failure, already reports Stopped to listeners.
                if (!InitializeSystemLevelEngine())
                {
                    return false;
                }

                // On failure the system-level engine is uninitialized again, so the next Start
                // begins from a fresh initialization.
                if (!Initialize())
                {
                    _logger.Error("Initializing Game booster engine failed");
                    _serviceWrapper.UninitializeSystemLevelEngine();
                    SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
                    return false;
                }

                // Process events are hooked only after every step has succeeded; Stop unhooks
                // them.
                _processMonitor.ProcessCreationEvent += ProcessCreationEventHandler;
                _processMonitor.ProcessExitEvent += ProcessExitEventHandler;

                // Listeners run here while _managerLock is still held, unlike in Stop.
                SetEngineStateAndNotifyListeners(GameBoosterEngineState.Started);
                _logger.Verbose("Game booster engine started successfully");
            }

            return true;
        }

        /// <inheritdoc cref="IGameBoosterManager.Stop"/>
        public bool Stop()
        {
            // Records whether a teardown happened, so the Stopped notification can be raised after
            // the lock is released.
            var isStateChange = false;
            lock (_managerLock)
            {
                _logger.Verbose("Stopping Game booster engine");
                // When the engine is not started there is nothing to tear down, but Stop still
                // returns true.
                if (_engineState == GameBoosterEngineState.Started)
                {
                    _serviceWrapper.UninitializeSystemLevelEngine();
                    _gameDetectionHandler.Stop();
                    isStateChange = true;

                    _processMonitor.ProcessCreationEvent -= ProcessCreationEventHandler;
                    _processMonitor.ProcessExitEvent -= ProcessExitEventHandler;
                    // Clearing the cached result lets the next Start initialize the system-level
                    // engine again, and makes GetHardwareIncompatibilityReason fall back to its
                    // default value.
                    _initResult = null;
                }
            }

            if (isStateChange)
            {
                SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
            }

            return true;
        }

        /// <inheritdoc cref="IGameBoosterManager.GetHardwareIncompatibilityReason"/>
        public GameBoosterHardwareIncompatibleReason GetHardwareIncompatibilityReason()
        {
            // Maps the cached init result. A null result (never started, or stopped since) and any
            // other init error both fall through to CIN_INVALID_PROCESS_ID.
            if (_initResult != null)
            {
                switch (_initResult)
                {
                    case GameBoosterSystemLevelInitError.None:
                        return GameBoosterHardwareIncompatibleReason.CIN_SUCCESS;
                    case GameBoosterSystemLevelInitError.TooFewCPUCores:
                        return GameBoosterHardwareIncompatibleReason.CIN_TOO_FEW_CPUS;
                    case GameBoosterSystemLevelInitError.TooManyCPUCores:
                        return GameBoosterHardwareIncompatibleReason.CIN_TOO_MANY_CPUS;
                }
            }
            return GameBoosterHardwareIncompatibleReason.CIN_INVALID_PROCESS_ID;
        }

        /// <inheritdoc cref="IGameBoosterManager.NotifyUserAgentConnectionStatus(uint, bool)"/>
        public bool NotifyUserAgentConnectionStatus(uint processId, bool connected)
        {
            _logger.Verbose("NotifyUserAgentConnectionStatus ProcessId: {ProcessId} Connected: {Connected}", processId, connected);
            if (_engineState == GameBoosterEngineState.Started)
            {
                bool isSuccess;
                // Only one client is tracked. When a different pid calls, the previous client is
                // first reported as disconnected; a failure there is only logged and does not
                // block the new notification.
                if (_clientProcessId != 0 && _clientProcessId != processId)
                {
                    // Disconnect any already registered client
                    isSuccess = _serviceWrapper.NotifyUserLevelConnectionStatus(_clientProcessId, false);
                    if (!isSuccess)
                    {
                        _logger.Error("Error in disconnecting client id {ClientProcessId} from SystemAgent", _clientProcessId);
                    }
                }

                isSuccess = _serviceWrapper.NotifyUserLevelConnectionStatus(processId, connected);
                // Example: pid 100 connects, so 100 is stored. Pid 200 then connects: 100 is
                // reported disconnected and 200 is stored. Pid 200 disconnects, so 0 is stored. A
                // failed connect also resets the value to 0.
                if (connected && isSuccess)
                {
                    _clientProcessId = processId;
                }
                else
                {
                    _clientProcessId = 0;
                }
                return isSuccess;
            }
            else
            {
                _logger.Debug("NotifyUserLevelConnectionStatus ignored, Engine is in stopped state");
                return false;
            }
        }

        /// <inheritdoc cref="IGameBoosterManager.SendUserAgentData"/>
        public bool SendUserAgentData(uint processId, string data, uint size)
        {
            if (_engineState == GameBoosterEngineState.Started)
            {
                // Forwarded unchanged; no decoding or size check happens here.
                return _serviceWrapper.ReceiveDataFromUserLevel(processId, data, size);
            }
            else
            {
                _logger.Warning("ReceiveDataFromUserLevel failed, Engine is in stopped state");
                return false;
            }
        }

        /// <inheritdoc cref="IGameBoosterManager.GetSendDataCallback"/>
        public SendDataCallback GetSendDataCallback()
        {
            return _sendDataCallback;
        }

        /// <inheritdoc cref="IGameBoosterManager.GetLogWriteCallback"/>
        public LogWriteCallback GetLogWriteCallback()
        {
            return _logWriteCallback;
        }

        /// <inheritdoc cref="IGameBoosterManager.GetBuiltInWhitelistedApps"/>
        public IEnumerable<string> GetBuiltInWhitelistedApps()
        {
            // Lazily cached. An empty result from the wrapper leaves the cache empty, so the next
            // call queries the wrapper again. The list requested is the engine's
            // TamperRecursiveBlacklistFilenames internal list.
            if (!_builtInWhitelistedApps.Any())
            {
                _logger.Verbose("Loading game booster built in white listed apps");
                _builtInWhitelistedApps = _serviceWrapper.GetInternalList(GameBoosterInternalList.TamperRecursiveBlacklistFilenames);
                _logger.Verbose("Loaded {AppCount} built in white listed apps", _builtInWhitelistedApps.Count);
            }

            return _builtInWhitelistedApps;
        }

        /// <summary>
        /// Gets filepath from command line along with specified file image
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        public static string GetPathFromCommandLine(string cmd, string image)
        {
            try
            {
                //Patterns:
                //\??\{path}\name.exe"  "params"
                //\??\{path}\name.exe" /p /s /a
                //\??\{path}\name.exe  params/names
                //\??\{path}\name.exe params/names

                if (cmd.StartsWith("\""))
                {
                    int imageStartIdx = cmd.IndexOf('"', 1);
                    if (imageStartIdx < 1)
                    {
                        return string.Empty;
                    }
                    cmd = cmd.Substring(1, imageStartIdx - 1);
                }

                if (cmd.StartsWith("/c "))
                {
                    return string.Empty;
                }

                // The image name must appear after position 0. Index 0 means the command line
                // starts with the bare name and has no directory, so it is rejected.
                var idx = cmd.IndexOf(image, 0, StringComparison.OrdinalIgnoreCase);
                if (idx < 1)
                {
                    return string.Empty;
                }

                // Cuts everything after the first occurrence of the image name, which drops the
                // arguments. Example: "\??\C:\Games\a.exe -x" with image "a.exe" becomes
                // "\??\C:\Games\a.exe"; because it starts with a backslash, "\??\" is removed,
                // leaving "C:\Games\a.exe".
                cmd = cmd.Substring(0, idx) + image;
                cmd = cmd.Replace('/', '\\');
                if (cmd[0] == '\\')
                {
                    cmd = cmd.Replace("\\??\\", string.Empty);
                }

                // Accepts only the drive-letter form, with the first backslash at index 2. UNC
                // paths and drive-relative forms such as "C:a.exe" are rejected.
                if (!Path.IsPathRooted(cmd) || cmd.IndexOf('\\') != 2)
                {
                    return string.Empty;
                }

                return cmd;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Initialize Game booster configuration and wrapper.
        /// </summary>
        /// <returns></returns>
        private bool Initialize()
        {
            _logger.Verbose("Initializing Game Booster configuration and wrapper");
            // Game detection is started before any configuration is applied.
            _gameDetectionHandler.Start();

            var gameBoosterConfiguration = _configurationFactory.Create();
            if (!_serviceWrapper.SetConfiguration(gameBoosterConfiguration.Settings))
            {
                _logger.Error("Error initializing Game Booster engine: failed to apply config to sdk");
                return false;
            }

            // The keys are copied to a list before iterating. The first list the wrapper rejects
            // aborts initialization, and lists after it are not applied.
            foreach (var listType in gameBoosterConfiguration.GameLists.Keys.ToList())
            {
                if (!UpdateGameList(listType, gameBoosterConfiguration.GameLists[listType]))
                {
                    _logger.Error("Error initializing Game Booster engine: failed to apply config {ListType} to sdk ", listType);
                    return false;
                }
            }

            var success = _serviceWrapper.EnableSystemLevelEngine(GameBoosterEnableLevel.On);
            if (!success)
            {
                _logger.Error("Error initializing Game Booster engine: failed to enable system level game booster engine");
            }
            return success;
        }

        private bool InitializeSystemLevelEngine()
        {
            // Passes this manager as the callback context, along with the detection handler's
            // GameDetected. The result is cached so that CPU-count failures block later Starts and
            // can be reported by GetHardwareIncompatibilityReason.
            _initResult = _serviceWrapper.InitializeSystemLevelEngine(this, _gameDetectionHandler.GameDetected);
            switch (_initResult)
            {
                case GameBoosterSystemLevelInitError.None:
                    return true;
                case GameBoosterSystemLevelInitError.TooFewCPUCores:
                    _logger.Verbose("Initializing Game booster engine failed because too few CPUs");
                    SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
                    return false;
                case GameBoosterSystemLevelInitError.TooManyCPUCores:
                    _logger.Verbose("Initializing Game booster engine failed because too many CPUs");
                    SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
                    return false;
                default:
                    _logger.Error("Initializing Game booster engine failed with state {InitResult}", _initResult);
                    SetEngineStateAndNotifyListeners(GameBoosterEngineState.Stopped);
                    return false;
            }
        }

        private ISet<string> GetConsolidatedTamperBlacklist(ISet<string> internalTamperBlacklist, IEnumerable<string> userDefinedTamperBlacklist)
        {
            _logger.Verbose("Getting Consolidated TamperBlack list");
            // Builds a new set, so the cached internal list is never modified and each update
            // merges from the same base. Only user entries are lowercased; blank ones are skipped.
            // Example: internal {"x.exe"} plus user {"C:\A.EXE", " "} gives {"x.exe", "c:\a.exe"}.
            ISet<string> tamperBlacklist = new HashSet<string>(internalTamperBlacklist);
            if (userDefinedTamperBlacklist != null)
            {
                foreach (string path in userDefinedTamperBlacklist)
                {
                    if (string.IsNullOrWhiteSpace(path))
                    {
                        _logger.Warning("GetConsolidatedTamperBlacklist null or empty file path found");
                        continue;
                    }
                    tamperBlacklist.Add(path.ToLower());
                }
            }
            return tamperBlacklist;
        }

        private void SetEngineStateAndNotifyListeners(GameBoosterEngineState engineState)
        {
            _logger.Debug("Set engine state to {State}", engineState);
            // No change detection: listeners are notified even when the state is unchanged, for
            // example Stopped to Stopped after a failed Start.
            _engineState = engineState;
            EngineStateChanged?.Invoke(this, new GameBoosterEngineStateChangedArgs() { EngineState = _engineState });
        }

        private bool UpdateGameList(GameBoosterListType listType, ISet<string> newList)
        {
            switch (listType)
            {
                case GameBoosterListType.Blacklist:
                    return _serviceWrapper.SetDetectionBlacklist(newList);
                case GameBoosterListType.Whitelist:
                    return _serviceWrapper.SetDetectionWhitelist(newList);
                case GameBoosterListType.UserTamperBlacklist:
                    // Depends on _internalTamperBlacklist being non-null, which Start ensures
                    // before Initialize calls this.
                    return _serviceWrapper.SetTamperBlacklist(GetConsolidatedTamperBlacklist(_internalTamperBlacklist, newList));
            }

            _logger.Error("AddGameToList failed. Invalid list type {ListType} ", listType);
            return false;
        }

        private string GetFullPath(int processID, string commandLine, string imageFileName)
        {
            // Parsing the command line is tried first. Only when that fails is the live process
            // opened, and it may already have exited.
            var path = GetPathFromCommandLine(commandLine, imageFileName);
            if (string.IsNullOrWhiteSpace(path))
            {
                try
                {
                    // GetProcessById, or opening the handle inside GetPathFromImage, can throw;
                    // both cases are treated as "no path" and return an empty string.
                    using (var proc = Process.GetProcessById(processID))
                    {
                        path = GetPathFromImage(proc);
                    }
                }
                catch (Exception)
                {
                    _logger.Verbose("Process {ProcID} unavailable", processID);
                    return string.Empty;
                }
            }

            return path;
        }

        private string GetPathFromImage(Process proc)
        {
            var fullPath = string.Empty;
            if (proc is object)
            {
                // The buffer holds 260 characters. A longer image path makes the query fail, so it
                // is logged and an empty path is returned.
                uint capacity = 260;
                var buffer = new StringBuilder((int)capacity); // Maximal path is 260
                // Flags 0 requests the Win32 path format; a nonzero return means the buffer was
                // filled.
                if (QueryFullProcessImageName(proc.Handle, 0, buffer, out capacity) is uint returnValue && returnValue != 0)
                {
                    fullPath = buffer.ToString();
                }
                else
                {
                    var lastError = Marshal.GetLastWin32Error();
                    _logger.Warning("QueryFullProcessImageName returned error: {Error}", lastError);
                }
            }

            return fullPath;
        }

        [DllImport("Kernel32.dll")]
        static extern uint QueryFullProcessImageName(IntPtr hProcess, uint flags, StringBuilder text, out uint size);

        private void ProcessCreationEventHandler(object sender, ProcessTraceData processInfo)
        {
            // Negative ids are rejected before they are cast to uint below.
            if (processInfo.ProcessID < 0 || processInfo.ParentID < 0)
            {
                _logger.Error("Invalid PID {ProcData} ", processInfo.ToString());
                return;
            }
            // Computed as the creation timestamp's ticks plus the parent pid; for example, ticks
            // 1000 and parent 4 give 1004.
            var parentSpoofTime = ((ulong)processInfo.TimeStamp.Ticks) + (ulong)processInfo.ParentID;
            var fullPath = GetFullPath(processInfo.ProcessID, processInfo.CommandLine, processInfo.ImageFileName);

            // Processes whose path cannot be resolved are never reported to the engine.
            if (string.Empty == fullPath)
            {
                return;
            }

            _serviceWrapper.NotifyProcessCreation((uint)processInfo.ProcessID, (ulong)processInfo.TimeStamp.Ticks, fullPath, (uint)processInfo.ParentID, parentSpoofTime);
        }

        private void ProcessExitEventHandler(object sender, ProcessTraceData processInfo)
        {
            if (processInfo.ProcessID < 0)
            {
                _logger.Error("Invalid PID {ProcData} ", processInfo.ToString());
                return;
            }

            // Exit notifications need only the pid and the timestamp ticks, so no path lookup is
            // done.
            _serviceWrapper.NotifyProcessExit((uint)processInfo.ProcessID, (ulong)processInfo.TimeStamp.Ticks);
        }
    }
}
