/*
 * Main-window view model that holds the current view, the current URL and two popup flags, and
 * raises events so other code can act on them. Page switches are not made here: ActivatePage and
 * ActivateWebPage only raise RequestViewChange with a view-model type, and the switch takes effect
 * when CurrentView is assigned. That assignment raises ViewChanged and sets title-bar actions from
 * the view's PageConfigurationAttribute. Both popup flags feed one overlay property, and IsEnabled
 * is its negation.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Reactive;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow
{
    [ExportEx(typeof(IMainContent))]
    [ExportEx(typeof(IWindowPresenter))]
    [ExportEx(typeof(IMessageBoxHost))]
    public class MainContent : ViewModel, IMainContent, IWindowPresenter, IMessageBoxHost
    {
        private readonly ITitleBarModel _titleBarModel;
        private readonly IUpdateableReactiveProperty<bool> _isOverlayShown;
        private bool _isPlansPopupOpen;
        private bool _messageDialogPopupIsOpen;

        public MainContent(ITitleBarModel titleBarModel)
        {
            _titleBarModel = titleBarModel;
            _isOverlayShown = ReactiveProperty.CreateUpdateable(false);
        }

        public UrlType CurrentUrl
        {
            get => GetProperty<UrlType>();
            set
            {
                SetProperty(value);
                // Raised on every assignment, because SetProperty's result is not checked, so
                // setting NavigateBack twice raises the event twice.
                UrlChanged?.Invoke(value);
            }
        }

        public object PlansContent
        {
            get => GetProperty<object>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Hides the base IsEnabled with a read-only value. The popup setters raise its change
        /// notification by hand, because nothing assigns it.
        /// </summary>
        public new bool IsEnabled => !IsOverlayShown.Value;

        public BrowserContainerVisibility PlansPageVisibility
        {
            get => GetProperty<BrowserContainerVisibility>();
            set => SetProperty(value);
        }

        public bool IsPlansPopupOpen
        {
            get => _isPlansPopupOpen;
            set
            {
                // Visibility is set before the flag. Opening gives HiddenVisible and closing gives
                // Disabled.
                PlansPageVisibility = value
                    ? BrowserContainerVisibility.HiddenVisible
                    : BrowserContainerVisibility.Disabled;

                SetProperty(ref _isPlansPopupOpen, value);
                // The overlay is the OR of both popups. Closing the plans popup while the message
                // dialog is open keeps the overlay true, so IsEnabled stays false.
                _isOverlayShown.Update(_messageDialogPopupIsOpen || _isPlansPopupOpen);
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsMessageDialogPopupOpen
        {
            get => _messageDialogPopupIsOpen;
            set
            {
               SetProperty(ref _messageDialogPopupIsOpen, value);
               // Same OR as in IsPlansPopupOpen, so either setter leaves the overlay matching both
               // flags.
               _isOverlayShown.Update(_messageDialogPopupIsOpen || _isPlansPopupOpen);
               RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public object MessageDialogPopupContext
        {
            get => GetProperty<object>();
            set => SetProperty(value);
        }

        public object CurrentView
        {
            get => GetProperty<object>();
            set
            {
                // Skips OnViewChanged when SetProperty reports no change, so reassigning the same
                // view raises no ViewChanged and does not reset the title bar.
                if (!SetProperty(value))
                    return;

                OnViewChanged(value);
            }
        }

        public IReactiveProperty<bool> IsOverlayShown => _isOverlayShown;

        public void ActivateMainPage()
        {
            ActivatePage<MainPageViewModel>();
        }

        /// <summary>
        /// The animation argument is ignored and the call goes to the parameterless overload.
        /// </summary>
        public void ActivatePage<T>(IAnimation animation)
        {
            ActivatePage<T>();
        }

        public void ActivatePage<T>()
        {
            // The `is` check also matches subclasses of T. If the current view is already such a
            // view, no request is raised.
            if (CurrentView is T)
                return;

            RequestViewChange?.Invoke(typeof(T));
        }

        public void ActivateWebPage(Type viewModel, UrlType urlType)
        {
            // The request is raised before the URL is set, so RequestViewChange handlers still see
            // the previous CurrentUrl.
            RequestViewChange?.Invoke(viewModel);
            CurrentUrl = urlType;
        }

        public void CloseWebPage()
        {
            CurrentUrl = UrlType.NavigateBack;
        }

        public void OpenPlansPopup(UrlType urlType)
        {
            // The flag is set first, so visibility is already HiddenVisible and the overlay shown
            // when UrlChanged fires.
            IsPlansPopupOpen = true;
            CurrentUrl = urlType;
        }

        public void ClosePlansPopup()
        {
            IsPlansPopupOpen = false;
            CurrentUrl = UrlType.NavigateBack;
        }

        private void OnViewChanged(object newView)
        {
            ViewChanged?.Invoke(newView);
            // Inherited attributes are included. With no attribute the default is All, and a null
            // view also gives All. If more than one attribute is found, Single throws.
            TitleBarActions actions = newView != null
                ? newView.GetType()
                    .GetCustomAttributes(typeof(PageConfigurationAttribute), true)
                    .Cast<PageConfigurationAttribute>()
                    .Select(a => a.TitleBarActions)
                    .DefaultIfEmpty(TitleBarActions.All)
                    .Single()
                : TitleBarActions.All;
            // Runs after ViewChanged handlers, so they see the previous title-bar actions.
            _titleBarModel.SetActions(actions);
        }

        public event Action<Type> RequestViewChange;
        public event Action<UrlType> UrlChanged;

        public event Action<object> ViewChanged;
    }
}
