/*
 * Builds a view model for a given game. Each view model gets the same process starter, task
 * runner, game booster client and telemetry client that the container injected into the factory.
 * Each Create call returns a new GameViewModel, and the factory keeps no per-game state.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Factories
{
    using DryIocAttributes;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;

    [ExportEx(typeof(IGameViewModelFactory))]
    public class GameViewModelFactory : IGameViewModelFactory
    {
        private readonly IProcessStarter _processStarter;
        private readonly ITaskRunner _taskRunner;
        private readonly IGameBoosterServiceClient _gameBoosterService;
        private readonly ITelemetryServiceClient _telemetry;

        public GameViewModelFactory(
            IProcessStarter processStarter, ITaskRunner taskRunner, IGameBoosterServiceClient gameBoosterService, ITelemetryServiceClient telemetry)
        {
            _processStarter = processStarter;
            _taskRunner = taskRunner;
            _gameBoosterService = gameBoosterService;
            _telemetry = telemetry;
        }

        /// <summary>
        /// Mind the argument order: the game sits between the booster client and the telemetry
        /// client.
        /// </summary>
        public IGameViewModel Create(Game game) => new GameViewModel(_processStarter, _taskRunner, _gameBoosterService, game, _telemetry);
    }
}
