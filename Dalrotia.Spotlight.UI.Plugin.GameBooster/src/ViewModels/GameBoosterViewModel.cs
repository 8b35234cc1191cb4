using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Services;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    /// <summary>
    /// The game booster tool of the performance area: it opens on the games dashboard, or on the
    /// incompatibility page when the service reports a hardware reason that stops the booster.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(PerformanceViewModel))]
    public class GameBoosterViewModel : IntegratedToolProxyViewModel<IPerformanceViewModel>
    {
        private readonly IGameBoosterServiceClient _gameBoosterService;

        public GameBoosterViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            IPerformanceViewModel performanceViewModel,
            IGameBoosterServiceClient gameBoosterService)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, performanceViewModel)
        {
            _gameBoosterService = gameBoosterService;
        }

        /// <summary>
        /// Asked on every read, so the page follows what the service reports now.
        /// </summary>
        public override Type DefaultViewModel =>
            _gameBoosterService.GetHardwareIncompatibilityReason().Reason == GameBoosterHardwareIncompatibleReason.None
                ? typeof(GameBoosterDashboardViewModel)
                : typeof(GameBoosterIncompatibleViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.Forward;
            animation = AnimationType.None;
        }
    }
}
