using System;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Status
{
    /// <summary>
    /// Hosts the antivirus status pages inside the security area; the status tile and the manage
    /// antivirus command open it on the status overview.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(SecurityViewModel))]
    public class StatusViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>
    {
        public StatusViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, IViewResolver viewResolver, IMainMenuModel mainMenuModel, IProduct product, ISecurityViewModel securityViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, securityViewModel)
        {
        }

        public override Type DefaultViewModel => typeof(StatusOverviewViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.Left;
            animation = AnimationType.Progression;
        }
    }
}
