/*
 * Hosts the identity assistant pages inside the privacy navigation area, starting on the intro
 * page. InitializeView sets the intro page only when no page is active yet, so returning to this
 * view keeps the page that was last shown. Every page change slides forward, whatever the new view
 * is.
 */
using System;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [Export, Navigation(typeof(PrivacyViewModel))]
    public class IdentityAssistantProxyViewModel : IntegratedToolProxyViewModel<IPrivacyViewModel>, IIdentityAssistantViewModel
    {
        public IdentityAssistantProxyViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver,
            IMainMenuModel mainMenuModel, IProduct product, IPrivacyViewModel privacyViewModel) 
            : base(telemetryService, (ITranslator)translationManager, viewResolver, mainMenuModel, product, privacyViewModel)
        {
        }

        /// <summary>
        /// Reported as the default page; InitializeView opens the same intro view model.
        /// </summary>
        public override Type DefaultViewModel => typeof(IdentityAssistantIntroViewModel);

        protected override void InitializeView()
        {
            if (ActivePageView == null)
            {
                SetActivePage(GetViewModel<IdentityAssistantIntroViewModel>());
            }
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.Forward;
            animation = AnimationType.Slide;
        }
    }
}
