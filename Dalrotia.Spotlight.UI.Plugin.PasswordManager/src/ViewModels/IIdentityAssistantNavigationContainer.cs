/*
 * Groups the view models the identity assistant moves between: two introduction pages, privacy, an
 * HTML popup and a plans page.
 */
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels
{
    public interface IIdentityAssistantNavigationContainer
    {
        /// <summary>
        /// The two introduction pages are exposed as concrete types.
        /// </summary>
        IdentityAssistantIntroWhatIsViewModel WhatIsViewModel { get; }
        IdentityAssistantIntroWhatMonitorsViewModel WhatMonitorsViewModel { get; }
        IPrivacyViewModel PrivacyViewModel { get; }
        IHtmlPopupPageViewModel HtmlPopupViewModel { get; }
        IPlansPageViewModel PlansPageViewModel { get; }
    }
}
