/*
 * Contract for the plans page view model: view show and hide hooks, a Closing event, trial-page
 * switching and direct URL setup.
 */
using System;
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    public interface IPlansPageViewModel
    {
        event EventHandler Closing;
        void OnShowView();

        void OnStartHidingView(object newViewModel);
        bool TryToShowTrial();
        void SetupUrl(IUrlDetails urlDetails);
    }
}
