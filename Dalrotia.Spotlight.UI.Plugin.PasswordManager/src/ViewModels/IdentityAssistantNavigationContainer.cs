/*
 * Bundles the view models the identity assistant intro page needs, so they reach it as one
 * injected dependency. Each property returns the instance given to the constructor. The intro
 * page's sub pages, the FAQ popup and the plans page whose Closing event it watches are therefore
 * the same objects the container supplied here.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    [ExportEx(typeof(IIdentityAssistantNavigationContainer))]
    internal class IdentityAssistantNavigationContainer : IIdentityAssistantNavigationContainer
    {
        public IdentityAssistantNavigationContainer(IdentityAssistantIntroWhatIsViewModel whatIsViewModel,
            IdentityAssistantIntroWhatMonitorsViewModel whatMonitorsViewModel, 
            IPrivacyViewModel privacyViewModel, 
            IHtmlPopupPageViewModel htmlPopupViewModel, 
            IPlansPageViewModel plansPageViewModel)
        {
            WhatIsViewModel = whatIsViewModel;
            WhatMonitorsViewModel = whatMonitorsViewModel;
            PrivacyViewModel = privacyViewModel;
            HtmlPopupViewModel = htmlPopupViewModel;
            PlansPageViewModel = plansPageViewModel;
        }

        public IdentityAssistantIntroWhatIsViewModel WhatIsViewModel { get; }
        
        public IdentityAssistantIntroWhatMonitorsViewModel WhatMonitorsViewModel { get; }
        
        public IPrivacyViewModel PrivacyViewModel { get; }
        
        public IHtmlPopupPageViewModel HtmlPopupViewModel { get; }
        
        public IPlansPageViewModel PlansPageViewModel { get; }
    }
}
