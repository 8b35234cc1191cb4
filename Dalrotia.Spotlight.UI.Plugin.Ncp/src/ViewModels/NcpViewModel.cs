/*
 * Acts as the navigation entry for the Ncp page under the Security view model. It is an
 * integrated-tool proxy whose default content is NcpOverviewViewModel. The base class receives all
 * injected services, including the parent security view model that the overview page uses for its
 * breadcrumb.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    [Navigation(typeof(SecurityViewModel))]
    public sealed class NcpViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>
    {
        
        private readonly ILogger _logger;
        
        public NcpViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            ISecurityViewModel securityViewModel
        ) : base(telemetryService, translationManager, viewResolver, mainMenuModel, product, securityViewModel)
        {
            _logger = LoggerFactory.GetLogger<NcpViewModel>(Dalrotia.Spotlight.Common.Utils.Logging.Component.UI);
            _logger.Debug("Created NcpViewModel");
        }

        public override Type DefaultViewModel => typeof(NcpOverviewViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction,
            out AnimationType animation)
        {
            // Returns the same direction and zoom animation for every view; newView is ignored.
            direction = Direction.Right;
            animation = AnimationType.Zoom;
        }
    }
}
