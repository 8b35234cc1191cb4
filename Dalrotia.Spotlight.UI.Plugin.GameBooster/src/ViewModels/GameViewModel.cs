namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    using System;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Arguments;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces;
    using Prism.Commands;
    using Prism.Mvvm;

    /// <summary>
    /// One game of the game booster list: its play history, whether it is optimized while it
    /// runs, and a command that starts it.
    /// </summary>
    public class GameViewModel : BindableBase, IGameViewModel
    {
        private readonly IProcessStarter _processStarter;
        private readonly ITaskRunner _taskRunner;
        private readonly IGameBoosterServiceClient _gameBoosterService;
        private readonly ITelemetryServiceClient _telemetry;
        private bool _isJustAdded;

        public GameViewModel(IProcessStarter processStarter, ITaskRunner taskRunner, IGameBoosterServiceClient gameBoosterService, Game game, ITelemetryServiceClient telemetry)
        {
            _processStarter = processStarter;
            _taskRunner = taskRunner;
            _gameBoosterService = gameBoosterService;
            _telemetry = telemetry;
            Game = game;
            PlayGameCommand = new DelegateCommand(PlayGame);
            ChangeOptimizationModeCommand = new DelegateCommand(ChangeOptimizationMode);
        }

        public Game Game { get; }

        public string Name => Game.Name;

        public string Path => Game.Path;

        public DateTime LastPlayed => Game.LastPlayed;

        public long OptimizedGameSessions => Game.SessionsOptimized;

        /// <summary>
        /// A game never played keeps DateTime.MinValue as its last play time.
        /// </summary>
        public bool IsNeverPlayed => LastPlayed == DateTime.MinValue;

        public bool IsPlayInProgress => Game.IsPlayInProgress;

        public bool IsOptimizationEnabled
        {
            get => Game.IsOptimizationEnabled;
            set
            {
                Game.IsOptimizationEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsJustAdded
        {
            get => _isJustAdded;
            set => SetProperty(ref _isJustAdded, value);
        }

        public ICommand PlayGameCommand { get; }

        public ICommand ChangeOptimizationModeCommand { get; }

        public bool IsPathEquals(string otherPath) => string.Equals(Path, otherPath, StringComparison.OrdinalIgnoreCase);

        private void PlayGame()
        {
            _taskRunner.StartOnThreadPoolThread(() => _processStarter.StartAndForget(Path, string.Empty));
        }

        /// <summary>
        /// Switches the optimization of this game and hands the changed game to the service.
        /// </summary>
        private void ChangeOptimizationMode()
        {
            IsOptimizationEnabled = !IsOptimizationEnabled;
            _gameBoosterService.EditGame(new GameBoosterEditGameArgs { GameInfo = Game });
            _telemetry.GameBoosterOptimizationFlagChanged(new TelemetryGameBoosterOptimizationFlagChangedArgs
            {
                FlagSource = GameOptimizationFlagSource.tile,
                FlagType = GameOptimizationFlagType.specific_game,
                FlagState = IsOptimizationEnabled ? GameOptimizationFlagState.on : GameOptimizationFlagState.off,
                Game = Name
            });
        }
    }
}
