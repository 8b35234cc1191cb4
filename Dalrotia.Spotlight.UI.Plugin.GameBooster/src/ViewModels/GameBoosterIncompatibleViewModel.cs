using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    /// <summary>
    /// Shown instead of the dashboard when the hardware stops the game booster; it names the
    /// reason the service reports.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(GameBoosterViewModel))]
    public class GameBoosterIncompatibleViewModel : GameBoosterBaseViewModel
    {
        private readonly IGameBoosterServiceClient _gameBoosterService;

        public GameBoosterIncompatibleViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IProduct product,
            INavigationService navigationService,
            GameBoosterViewModel gameBoosterViewModel,
            IGameBoosterServiceClient gameBoosterService)
            : base(telemetryService, translator, viewResolver, product, navigationService, gameBoosterViewModel)
        {
            _gameBoosterService = gameBoosterService;
        }

        public GameBoosterHardwareIncompatibleReason Reason
        {
            get => GetProperty<GameBoosterHardwareIncompatibleReason>();
            private set => SetProperty(value);
        }

        public override void OnShowView(object previousViewModel)
        {
            InitBreadCrumbNavigation();
            Reason = _gameBoosterService.GetHardwareIncompatibilityReason().Reason;
            base.OnShowView(previousViewModel);
        }
    }
}
