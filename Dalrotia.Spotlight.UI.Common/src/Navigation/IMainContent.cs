/*
 * State and navigation for the main content area: current URL type and view, plans page visibility
 * and popup, and message dialog and overlay flags. Methods activate the main page, a page by type,
 * or a web page for a view model and URL type. Events report view-change requests, view changes
 * and URL changes.
 */
using System;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Url;

namespace Dalrotia.Spotlight.UI.Common.Navigation
{
    public interface IMainContent
    {
        event Action<Type>? RequestViewChange;
        event Action<object>? ViewChanged;
        event Action<UrlType>? UrlChanged;

        UrlType CurrentUrl { get; set; }
        BrowserContainerVisibility PlansPageVisibility { get; set; }
        bool IsPlansPopupOpen { get; set; }
        object? CurrentView { get; set; }
        bool IsMessageDialogPopupOpen { get; set; }
        IReactiveProperty<bool> IsOverlayShown { get; }

        void ActivateMainPage();
        void ActivatePage<T>();
        void ActivateWebPage(Type viewModel, UrlType urlType);
        void CloseWebPage();
        void OpenPlansPopup(UrlType urlType);
        void ClosePlansPopup();
    }
}
