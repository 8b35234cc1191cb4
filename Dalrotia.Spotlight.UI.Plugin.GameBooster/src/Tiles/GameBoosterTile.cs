/*
 * Provides the Game Booster tile in the Performance category. The tile keeps a flag for whether
 * the feature is available, computed once at start and again on every license change. Clicking the
 * tile opens the game booster view when the flag is set and otherwise starts the upsell flow.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Tiles
{
    using System.Reactive;
    using System;
    using Serilog;
    using Prism.Commands;
    using Dalrotia.Spotlight.Core.Reactive;
    using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.Core.Ui.Tiles;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
    using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
    using System.Reactive.Concurrency;
    using System.Windows.Input;
    using System.Reactive.Linq;

    internal sealed class GameBoosterTile : ITile
    {
        private readonly INavigationService _navigationService;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IReactiveProperty<bool> _isGameBoosterEnabled;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GameBoosterTile>();

        public GameBoosterTile(INavigationService navigationService,
            IGameBoosterServiceClient gameBoosterService, 
            IUpsellFlow upsellFlow, 
            ILicenseServiceClient licenseService, 
            IScheduler scheduler)
        {
            _navigationService = navigationService;
            _upsellFlow = upsellFlow;

            // StartWith emits one value immediately, so the flag is filled before any license
            // event arrives. ObserveOn moves each availability query onto the given scheduler.
            _isGameBoosterEnabled = licenseService.LicenseChangedFeed
                .StartWith(Unit.Default)
                .ObserveOn(scheduler)
                .Select(_ => gameBoosterService.IsFeatureAvailable().Data)
                .ToProperty();

            Command = new DelegateCommand(ExecuteCommand);
        }

        public ICategory Category => KnownCategories.Performance;
        public double RelativeOrder => 8e4;
        public string Name => "GameBooster";
        public string TelemetryName => "GameBooster";
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Tracked;

        /// <summary>
        /// This method is async void, so the try/catch is what keeps a failing navigation or upsell
        /// call from escaping as an unhandled exception; such errors are only logged.
        /// </summary>
        private async void ExecuteCommand()
        {
            try
            {
                // Reads the latest computed availability instead of querying the service on each
                // click.
                if (_isGameBoosterEnabled.Value)
                {
                    _navigationService.NavigateTo<GameBoosterViewModel>();
                }
                else
                {
                    await _upsellFlow.RunAsync(Common.Url.UrlSource.CarouselTileGameBooster);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to execute command");
            }
        }
    }
}
