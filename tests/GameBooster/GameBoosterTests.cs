using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.ProcessMonitor;
using Dalrotia.Spotlight.Service.Plugin.GameBooster;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings;
using Dalrotia.Spotlight.Service.Plugin.GameBooster.Utils;
using Moq;
using Xunit;

namespace Spotlight.Tests.GameBooster
{
    // The game booster's rules on its settings, the engine it configures and the games it lists.
    public class GameBoosterTests
    {
        private readonly GameBoosterSettingsProvider _settings = new GameBoosterSettingsProvider(new GlobalSettings(new ServiceCore.StagingTests.Storage()));
        private readonly Engine _engine = new Engine();
        private readonly GameBoosterManager _manager;

        public GameBoosterTests()
        {
            _manager = new GameBoosterManager(new GameBoosterConfigurationFactory(_settings), _engine, new Detection(),
                new TamperList(), new Mock<IProcessMonitor>().Object);
        }

        [Fact]
        public void TurningTheLastOptimizationOff_TurnsTheFeatureOff_AndTurningItOnRestoresTheDefaults()
        {
            _settings.SetSetting("OptimizePowerPlan", true);
            _settings.SetSetting("RestrictUserProcesses", false);
            Assert.True(_settings.GetSetting<bool>("IsFeatureOn"));

            _settings.SetSetting("OptimizePowerPlan", false);
            Assert.False(_settings.GetSetting<bool>("IsFeatureOn"));

            _settings.SetSetting("IsFeatureOn", true);
            Assert.True(_settings.GetSetting<bool>("RestrictUserProcesses"));
            Assert.False(_settings.GetSetting<bool>("OptimizePowerPlan"));
        }

        [Fact]
        public void BlacklistingAGame_TakesItOffTheWhitelist()
        {
            _settings.SetSetting("DetectionWhitelist", new List<string> { @"C:\Games\a.exe", @"C:\Games\b.exe" });

            _settings.SetSetting("DetectionBlacklist", new List<string> { @"C:\Games\a.exe" });

            Assert.Equal(new[] { @"C:\Games\b.exe" }, _settings.GetSetting<List<string>>("DetectionWhitelist"));
        }

        [Fact]
        public void Start_HandsTheEngineItsSettingsAndLists_AndAChangedListAgain()
        {
            _settings.SetSetting("DetectionBlacklist", new List<string> { @"C:\Games\Old.exe" });
            _settings.SetSetting("TamperBlacklist", new List<string> { @"C:\Tools\Recorder.exe" });

            Assert.True(_manager.Start());
            Assert.True(_manager.IsRunning);
            Assert.Equal(new[]
            {
                "init",
                "config user:True system:False plan:NoSwitch",
                @"blacklist C:\Games\Old.exe",
                "whitelist ",
                @"tamper built-in.exe c:\tools\recorder.exe",
                "enable On"
            }, _engine.Calls);

            _settings.SetSetting("DetectionBlacklist", new List<string>());
            _manager.ApplyConfiguration(new[] { "DetectionBlacklist" });
            Assert.Equal("blacklist ", _engine.Calls.Last());
        }

        [Fact]
        public void Start_GivesUpForGood_OnAMachineWithTooFewCores()
        {
            _engine.InitResult = GameBoosterSystemLevelInitError.TooFewCPUCores;

            Assert.False(_manager.Start());
            Assert.False(_manager.Start());

            Assert.Equal(1, _engine.Calls.Count(c => c == "init"));
            Assert.Equal(GameBoosterHardwareIncompatibleReason.CIN_TOO_FEW_CPUS, _manager.GetHardwareIncompatibilityReason());
        }

        [Fact]
        public void GameList_JoinsHistoryWithTheWhitelist_DropsBlacklisted_AndMarksWhatIsPlaying()
        {
            var history = new List<Game> { new Game("a.exe", "A"), new Game("b.exe", "B") };

            var games = DataAggregatorUtil.GetAggregatedGameInfo(history, new List<string> { "A.EXE", "c.exe" },
                new List<string> { "B.exe" }, new HashSet<string> { "a.EXE" });

            Assert.Equal(new[] { "a.exe A True", "c.exe c False" }, games.Select(g => $"{g.Path} {g.Name} {g.IsPlayInProgress}"));
        }

        [Fact]
        public void EngineLists_AreReadFromTheNativeEngine_AsNulSeparatedPaths()
        {
            var exports = new Dictionary<string, Delegate>
            {
                ["InitializeSystemLevelEngine"] = new InitializeSystemLevelEngine((send, log, detect, context, lockFile) => GameBoosterSystemLevelInitError.None),
                ["GetInternalList"] = new GetInternalList((GameBoosterInternalList type, ref uint size, IntPtr buffer) =>
                {
                    var text = System.Text.Encoding.Unicode.GetBytes(type == GameBoosterInternalList.LaunchersWhitelistFilenames ? "launcher.exe\0store.exe\0\0" : "\0");
                    if (buffer != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(text, 0, buffer, text.Length);
                    }

                    size = (uint)text.Length;
                    return true;
                })
            };
            var kernel = new Mock<Dalrotia.Spotlight.Common.Utils.NativeApi.IKernelApiWrapper>();
            kernel.Setup(k => k.LoadLibrary(It.Is<string>(p => p.EndsWith("GameOptimizer.dll")))).Returns(new IntPtr(1));
            kernel.Setup(k => k.GetProcAddress(new IntPtr(1), It.IsAny<string>())).Returns((IntPtr h, string name) =>
                exports.TryGetValue(name, out var export) ? System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(export) : IntPtr.Zero);
            var marshal = new Dalrotia.Spotlight.Common.Utils.NativeApi.MarshalWrapper();
            var engine = new GameBoosterServiceWrapper(new Dalrotia.Spotlight.Common.Utils.NativeApi.NativeLibraryLoader(kernel.Object, marshal), marshal,
                new Mock<Dalrotia.Spotlight.Common.Interface.Backends.IFileSystemBackend>().Object);

            Assert.Empty(engine.GetInternalList(GameBoosterInternalList.LaunchersWhitelistFilenames));
            Assert.Equal(GameBoosterSystemLevelInitError.None, engine.InitializeSystemLevelEngine(_manager, (context, state, pid, time, path, title) => { }));

            Assert.Equal(new[] { "launcher.exe", "store.exe" }, engine.GetInternalList(GameBoosterInternalList.LaunchersWhitelistFilenames));
            Assert.Empty(engine.GetInternalList(GameBoosterInternalList.TamperBlacklistFileNames));
            Assert.False(engine.SetDetectionWhitelist(new HashSet<string>()));
            GC.KeepAlive(exports);
        }

        private sealed class Engine : IGameBoosterServiceWrapper
        {
            public List<string> Calls { get; } = new List<string>();
            public GameBoosterSystemLevelInitError InitResult { get; set; } = GameBoosterSystemLevelInitError.Success;

            public GameBoosterSystemLevelInitError InitializeSystemLevelEngine(IGameBoosterCallbackContext callbackContext, GameDetectionCallback gameDetectionCallback)
            {
                Calls.Add("init");
                return InitResult;
            }

            public bool SetConfiguration(GameBoosterSettings s) => Add($"config user:{s.RestrictUserProcesses} system:{s.RestrictSystemProcesses} plan:{(s.OptimizePowerPlan ? "Switch" : "NoSwitch")}");
            public bool SetDetectionBlacklist(ISet<string> imagePaths) => Add("blacklist " + string.Join(" ", imagePaths));
            public bool SetDetectionWhitelist(ISet<string> imagePaths) => Add("whitelist " + string.Join(" ", imagePaths));
            public bool SetTamperBlacklist(ISet<string> imagePaths) => Add("tamper " + string.Join(" ", imagePaths));
            public bool EnableSystemLevelEngine(GameBoosterEnableLevel enableLevel) => Add("enable " + enableLevel);
            public bool UninitializeSystemLevelEngine() => Add("uninit");
            public bool NotifyUserLevelConnectionStatus(uint pid, bool connected) => true;
            public bool ReceiveDataFromUserLevel(uint pid, string data, uint size) => true;
            public bool NotifyProcessCreation(uint pid, ulong creationTime, string imagePath, uint parentPid, ulong parentCreationTime) => true;
            public bool NotifyProcessExit(uint pid, ulong creationTime) => true;
            public ICollection<string> GetInternalList(GameBoosterInternalList listType) => new List<string>();

            private bool Add(string call)
            {
                Calls.Add(call);
                return true;
            }
        }

        private sealed class Detection : IGameDetectionHandler
        {
            public event EventHandler<GameBoosterGameDetailArgs> GameDetailsChanged;
            public ISet<string> CurrentlyPlayingGamePaths { get; } = new HashSet<string>();
            public GameDetectionCallback GameDetected { get; } = (context, state, pid, time, path, title) => { };
            public void Start() { }
            public void Stop() { }
        }

        private sealed class TamperList : IInternalTamperListProvider
        {
            public Maybe<ISet<string>> Get() => Maybe.Some<ISet<string>>(new HashSet<string> { "built-in.exe" });
        }
    }
}
