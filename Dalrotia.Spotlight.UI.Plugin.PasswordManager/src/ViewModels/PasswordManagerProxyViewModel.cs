/*
 * Hosts the password manager page inside the privacy navigation area. When the view is initialized
 * with no active page, it shows the password manager view model; later initializations keep the
 * current page. Page changes run forward with no animation.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [ExportEx, Navigation(typeof(PrivacyViewModel))]
    public class PasswordManagerProxyViewModel : IntegratedToolProxyViewModel<IPrivacyViewModel>
    {
        public PasswordManagerProxyViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, IViewResolver viewResolver,
            IMainMenuModel mainMenuModel, IProduct product, IPrivacyViewModel privacyViewModel) 
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, privacyViewModel)
        {
        }

        /// <summary>
        /// Reported as the default page; it matches the page InitializeView sets.
        /// </summary>
        public override Type DefaultViewModel => typeof(PasswordManagerViewModel);

        protected override void InitializeView()
        {
            if (ActivePageView == null)
            {
                SetActivePage(GetViewModel<PasswordManagerViewModel>());
            }
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.Forward;
            animation = AnimationType.None;
        }
    }
}
