/*
 * Hosts the main window's content area: it switches the inner page view through SetContentView,
 * drives the plans and registration browser popups from flow events, and sends embargo activation
 * to a blocking page. The constructor wires handlers on MainContent, on the upsell and
 * registration flows and on the trade-compliance feed, then preloads the plans page in the
 * background. A page switch is a hand-off: the outgoing view model is asked to start hiding, and
 * the new view is installed only when that view model raises HidingComplete. The current view key
 * is remembered so hiding and shutdown can reach the active inner view model, and a license
 * subscription made in OnShowView keeps the prime flag that gates preloading.
 */
using System;
using System.IO;
using System.Reactive;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.EmbeddedBrowser;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.Common;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.UI.ViewModels.DefaultPage;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;

using Prism.Commands;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow
{
    [ExportEx]
    public sealed class MainContentViewModel : Common.ViewModels.ViewModel
    {
        private readonly IAppCommandsDispatcher _appCommands;
        private readonly IDefaultPageLogic _defaultPageLogic;
        private readonly ILicenseModel _license;
        private readonly IUserRegistrationFlow _registrationFlow;
        private readonly IViewResolver _viewResolver;
        private readonly IMainWindowModel _mainWindowModel;
        private readonly IDisposable _embargoActivationSubsctiption;
        private readonly IEmbeddedBrowserStrategy _embeddedBrowserUpsellFlow;
        private readonly IUrlFactory _urlFactory;
        private readonly IMainNavigation _mainNavigation;
        /// <summary>
        /// Created in OnShowView and released when the inner view model finishes hiding, or on
        /// Dispose; null otherwise.
        /// </summary>
        private IDisposable _tokenSubscription;

        /// <summary>
        /// Key of the inner view last installed by SetContentView; OnStartHidingView and OnShutdown
        /// use it to find that view's model.
        /// </summary>
        private string _currentViewKey;
        /// <summary>
        /// Set only by UpdateLic from the license feed, so it stays false until OnShowView has
        /// subscribed.
        /// </summary>
        private bool _isPrime = false;
        private bool _isHtmlTitlebarShown = true;
        private PanelAnimationInfo _panelAnimationInfo;
        private object _plansContent;

        private StatusType _status;

        public MainContentViewModel(IDefaultPageLogic defaultPageLogic, IEmbeddedBrowserStrategy embeddedBrowserUpsellFlow, IUrlFactory urlFactory, IMainNavigation mainNavigation,
            IAppCommandsDispatcher appCommands, IViewResolver viewResolver, IUserRegistrationFlow registrationFlow, ITaskRunner taskRunner, 
            ITradeComplianceService tradeComplianceService,
            IMainWindowModel mainWindowModel,
            ILicenseModel license,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
        {
            _viewResolver = viewResolver;
            _defaultPageLogic = defaultPageLogic;
            _embeddedBrowserUpsellFlow = embeddedBrowserUpsellFlow;
            _urlFactory = urlFactory;
            _mainNavigation = mainNavigation;
            _defaultPageLogic = defaultPageLogic;
            _registrationFlow = registrationFlow;
            _appCommands = appCommands;
            _license = license;
            _mainWindowModel = mainWindowModel;

            // IsLeftMenuVisible is computed from the current view, so every URL change re-notifies
            // its bindings.
            MainContent.UrlChanged += (_) => RaisePropertyChanged(nameof(IsLeftMenuVisible));

            // Page change requests from the content area always slide right to left; the other
            // animation parameters keep their defaults.
            MainContent.RequestViewChange += (t) => SetContentView(t, AnimationType.RightToLeft);
            _embeddedBrowserUpsellFlow.Started += (s, e) => MainContent.OpenPlansPopup(e.UrlType);
            _embeddedBrowserUpsellFlow.Finishing += (s, e) => MainContent.ClosePlansPopup();
            _registrationFlow.Started += (s, e) => MainContent.ActivateWebPage(typeof(RegisterPageViewModel), e.UrlType);
            // Starting only resolves the register page's view through the resolver, marshalled
            // onto the UI thread.
            _registrationFlow.Starting += (s, e) => UiThreadDispatcher.Invoke(() => _viewResolver.GetView<RegisterPageViewModel>());

            // ObserveOn moves each embargo signal onto the UI scheduler before navigating; the
            // subscription is kept so Dispose can end it.
            _embargoActivationSubsctiption = tradeComplianceService.EmbargoActivationFeed.ObserveOn(uiScheduler).Subscribe((_) => { Navigation.NavigateTo<DisabledByEmbargoPageViewModel>(); });

            // Pre load the plans page since we use it in the first-launch flow, to make it more responsive
            UiThreadDispatcher.Invoke(() => PlansContent = _viewResolver.GetView<PlansPageViewModel>());
            // The preload runs on a thread-pool thread, which is why it touches MainContent only
            // through UiThreadDispatcher.Invoke.
            taskRunner.RunOnThreadPoolThread(PreloadHtmlAssetsAsync);
        }

        /// <summary>
        /// Property initializers run before the constructor body, so MainContent and TitleBar are
        /// already resolved from the container when the constructor attaches handlers to them.
        /// </summary>
        public IMainContent MainContent { get; } = Container.Resolve<IMainContent>();
        public ITitleBarViewModel TitleBar { get; } = Container.Resolve<ITitleBarViewModel>();

        public StatusType Status
        {
            get { return _status; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { _status = value; RaisePropertyChanged(nameof(Status)); }
        }

        /// <summary>
        /// Hides an inherited member of the same name and keeps its own stored value.
        /// </summary>
        public new object MenuPageContent
        {
            get { return GetProperty<object>(); }
            set { SetProperty(value); }
        }

        public bool IsMainMenuSlideOutShown
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        public PanelAnimationInfo PanelAnimationInfo
        {
            get { return _panelAnimationInfo; }
            set { _panelAnimationInfo = value; RaisePropertyChanged(nameof(PanelAnimationInfo)); }
        }
        public bool IsHtmlTitlebarShown
        {
            get { return _isHtmlTitlebarShown; }
            set {
                this.SetProperty(ref _isHtmlTitlebarShown, value);
            }
        }
        public object PlansContent
        {
            get
            {
                return this._plansContent;
            }
            set
            {
                this.SetProperty(ref this._plansContent, value);
            }
        }

        public bool IsLeftMenuVisible
        {
            get
            {
                // False when no view is installed yet; otherwise the first
                // PageConfigurationAttribute on the view's type, inherited ones included, decides,
                // and a type with no attribute compares the enum's default value against Visible.
                if (MainContent.CurrentView == null)
                {
                    return false;
                }
                var customAttributes = MainContent.CurrentView.GetType()
                    .GetCustomAttributes(typeof(PageConfigurationAttribute), true)
                    .Cast<PageConfigurationAttribute>();
                return customAttributes.Select(a => a.LeftMenuVisibility).FirstOrDefault() 
                    == LeftMenuVisibility.Visible;
            }
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private static INavigationService Navigation => Container.Resolve<INavigationService>();

        /// <summary>
        /// Warm-up of the plans browser: it shows the page in the PreloadShown state, loads the
        /// init URL, waits three seconds, then hides it again.
        /// </summary>
        private async Task PreloadHtmlAssetsAsync()
        {
            try
            {
                // Preloading the plans page is not needed if we're already prime
                if (_isPrime)
                {
                    Logger.Information("Not preloading any html assets");
                    return;
                }
                var plansVm = GetViewModel<PlansPageViewModel>();
                // A URL that is already set is kept, so the init URL is never applied over it.
                if (plansVm.UrlIsSet)
                {
                    Logger.Information("Url is already set, not running preload");
                    return;
                }

                // Load the init page and give it some time to load
                UiThreadDispatcher.Invoke(() => MainContent.PlansPageVisibility = BrowserContainerVisibility.PreloadShown);
                plansVm.SetupUrl(_urlFactory.Create(UrlParams.Init));
                await Task.Delay(TimeSpan.FromSeconds(3));
                UiThreadDispatcher.Invoke(() =>
                {
                    // Hidden only if still in the preload state; if the visibility changed during
                    // the three-second wait, it is left as it is.
                    if (MainContent.PlansPageVisibility == BrowserContainerVisibility.PreloadShown)
                    {
                        MainContent.PlansPageVisibility = BrowserContainerVisibility.Hidden;
                    }
                });
            }
            catch (TaskCanceledException ex)
            {
                Logger.Warning(ex, "Task was cancelled while preloading html assets");
            }
        }

        /// <summary>
        /// Resolves the target type to a view key and installs the matching view with an animation;
        /// it returns without change when no view model exists for the key or the view is already
        /// current.
        /// </summary>
        private void SetContentView(Type contentType, AnimationType animationType = AnimationType.RightToLeft, 
            Direction transitionDirection = Direction.Left, double duration = .25, double easingAmplitude = 1)
        {
            // Every later lookup uses the key returned by OnChangingView, not the resolver's own
            // key.
            var viewKey = _mainNavigation.OnChangingView(_viewResolver.GetViewKey(contentType));
            
            var newVm = _viewResolver.GetViewModelByView(viewKey);
            if (newVm == null)
            {
                return;
            }

            var newView = _viewResolver.GetView(viewKey);
            if (newView == MainContent.CurrentView)//do not change after restoring the window
            {
                return;
            }

            // The very first view appears with the Default animation; later switches use the
            // requested type.
            PanelAnimationInfo = new PanelAnimationInfo
            {
                AnimationType = MainContent.CurrentView == null ? AnimationType.Default : animationType,
                Duration = duration,
                EasingAmplitude = easingAmplitude,
                TransitionDirection = transitionDirection
            };

            IViewModelEvents oldVm = null;
            if (MainContent.CurrentView != null)
            {
                oldVm =
                    _viewResolver.GetViewModelByView(MainContent.CurrentView.GetType().Name);
                // With an outgoing view model, installation is deferred: this call returns at once
                // and the new view appears only when that view model raises HidingComplete.
                if (oldVm != null)
                {
                    oldVm.HidingComplete += OnHidingContentComplete;
                    oldVm.OnStartHidingView(newVm);
                    return;
                }
            }
            // With no current view or no view model for it, the new view is installed
            // synchronously with o as null.
            OnHidingContentComplete(newVm, null);

            // The handler detaches itself from o, so a later HidingComplete from the same view
            // model cannot replay this transition.
            void OnHidingContentComplete(IViewModelEvents n, IViewModelEvents o)
            {
                if (o != null)
                {
                    o.HidingComplete -= OnHidingContentComplete;
                }
                
                n.OnShowView(o);
                // CurrentView must be set before IsLeftMenuVisible is raised, since that getter
                // reads it; OnViewIsShown runs last, after the view and key are in place.
                MainContent.CurrentView = newView;
                RaisePropertyChanged(nameof(IsLeftMenuVisible));
                _currentViewKey = viewKey;
                n.OnViewIsShown();
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read of this property.
        /// </summary>
        public ICommand ClosePlansPopupCommand => new DelegateCommand(
            () => MainContent.ClosePlansPopup()
        );

        public override void OnShowView(object previousViewModel)
        {
            // Starts tracking the license so UpdateLic keeps _isPrime current while this content
            // is shown.
            _tokenSubscription = _license.LicenseFeed.Subscribe(UpdateLic);
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            var oldViewModel = _viewResolver.GetViewModelByView(_currentViewKey);
            // If an inner view model is active, it is shut down first, and both the base hiding
            // step and the release of the license subscription wait for its HidingComplete; with
            // none, the base step runs at once and the subscription remains until Dispose.
            if (oldViewModel != null)
            {
                oldViewModel.HidingComplete += OnHidingViewComplete;
                oldViewModel.OnShutdown();
                return;
            }

            base.OnStartHidingView(newViewModel);
            
            void OnHidingViewComplete(IViewModelEvents n, IViewModelEvents o)
            {
                _tokenSubscription.Dispose();
                _tokenSubscription = null;
                
                oldViewModel.HidingComplete -= OnHidingViewComplete;
                base.OnStartHidingView(newViewModel);
            }
        }

        public override void OnShutdown()
        {
            // Shuts down the active inner view model, if any, before this one.
            _viewResolver.GetViewModelByView(_currentViewKey)?.OnShutdown();
            
            base.OnShutdown();
        }

        public void ShowPopupMenu()
        {
            IsMainMenuSlideOutShown = true;
        }

        public void HidePopupMenu()
        {
            IsMainMenuSlideOutShown = false;
        }

        public void ShowDefaultPage()
        {
            // Dashboard navigation always happens first; a returned default page type then
            // navigates again from there.
            Navigation.NavigateToDashboard();

            // The first handler receives a default page type; the second runs when none is
            // returned and dispatches the start page command instead.
            _defaultPageLogic.GetDefaultPageType().Match(
                    type =>
                    {
                        Logger.Verbose("Showing default page type {Type}", type);
                        switch (type)
                        {
                            case DefaultPageType.DisabledByEmbargo:
                                Navigation.NavigateTo<DisabledByEmbargoPageViewModel>();
                                break;
                            case DefaultPageType.UserVerificationUnknown:
                                // Starts a user update without awaiting its task, so this branch
                                // navigates nowhere itself.
                                _registrationFlow.UpdateUserAsync(true);
                                break;
                            case DefaultPageType.VpnFeature:
                                // NavigateTo may yield null here; the Vpn sub-page is selected
                                // only when a view model is returned.
                                Navigation.NavigateTo<PrivacyViewModel>()?.SetActivePage("Vpn");
                                break;
                            case DefaultPageType.AfterInstallPage:
                                Navigation.NavigateTo<AfterInstallPageViewModel>();
                                break;
                            case DefaultPageType.SwuAfterInstallPage:
                                Navigation.NavigateTo<SwuAfterInstallPageViewModel>();
                                break;
                            case DefaultPageType.VpnAfterInstallPage:
                                Navigation.NavigateTo<VpnAfterInstallPageViewModel>();
                                break;
                            case DefaultPageType.SpeedupAfterInstallPage:
                                Navigation.NavigateTo<SpeedupAfterInstallPageViewModel>();
                                break;
                            case DefaultPageType.OnboardingUpsell:
                                Navigation.NavigateTo<OnboardingUpsellPageViewModel>();
                                break;
                            default:
                                // Unknown types are only logged, so the dashboard navigation above
                                // stands.
                                Logger.Warning("Unsupported default page type: {Type}", type);
                                break;
                        }
                    },
                    () =>
                    {
                        _appCommands.DispatchAsync("ShowStartPageCommand");
                    });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Subscriptions are released only on explicit disposal, after the base class has run
            // its own disposal.
            if (!disposing)
                return;
            // The license subscription may already be null once an inner view model has finished
            // hiding.
            _tokenSubscription?.Dispose();
            _embargoActivationSubsctiption.Dispose();
        }

        private void UpdateLic(ILicense license)
        {
            _isPrime = license.IsPrime();
        }
    }
}
