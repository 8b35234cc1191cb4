/*
 * Backs the onboarding upsell page, an HTML view whose close messages decide what happens next.
 * Choosing free goes to the after-install page, and the purchase option runs the embedded browser
 * upsell flow. The license option starts a login and reloads the page as logged in, and the
 * remaining messages go to the dashboard or the main page. The page is hidden whenever a close
 * message arrives and is shown again when the upsell flow finishes or the login completes. While
 * the view is shown, its own window close strategy sits on the main window's stack.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using DryIocAttributes;
    using Prism.Commands;
    using Serilog;
    using Spotlight.Common.Interface.Arguments;
    using Spotlight.Common.Utils;
    using Spotlight.Common.Utils.Logging;
    using Spotlight.Common.Utils.Settings;
    using Spotlight.Common.Utils.Timer;
    using Spotlight.Core.Foundation;
    using Spotlight.Core.Telemetry;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.Core.Ui.Windows;
    using Spotlight.Core.Ui.Windows.MainWindow;
    using Spotlight.UI.Common;
    using Spotlight.UI.Common.EventArgs;
    using Spotlight.UI.Common.Extensions;
    using Spotlight.UI.Common.Interface.Settings;
    using Spotlight.UI.Common.Navigation;
    using Spotlight.UI.Common.Url;
    using Spotlight.UI.ViewModels.Helper.Purchasing;
    using Spotlight.UI.ViewModels.Helper.SmartScan;
    using Spotlight.UI.ViewModels.Helper.Url;
    using Spotlight.UI.ViewModels.Helper.UserRegistration;
    using Spotlight.UI.ViewModels.ViewModels.Helper;
    using Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
    using Spotlight.UI.ViewModels.ViewModels.Pages.Html;

    [ExportEx(typeof(OnboardingUpsellPageViewModel))]
    [ExportEx(typeof(IOnboardingUpsellPageViewModel))]
    [Navigation]
    internal sealed class OnboardingUpsellPageViewModel : HtmlViewModelBase, IOnboardingUpsellPageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IUserRegistrationFlow _registrationFlow;
        /// <summary>
        /// Embedded browser flow used for the purchase option; its Finishing event makes the page
        /// visible again.
        /// </summary>
        private readonly IEmbeddedBrowserStrategy _upsellFlow;
        private readonly IUrlFactory _urlFactory;
        private readonly IUrlParamsFactory _urlParamsFactory;
        private readonly ITaskRunner _taskRunner;
        private readonly ISmartScanFlow _smartScanFlow;
        private readonly IMainWindowModel _mainWindowModel;
        /// <summary>
        /// Created once per instance with the "onboarding_upsell_close" key; the same instance is
        /// pushed and popped, so the main window's stack stays balanced.
        /// </summary>
        private readonly IWindowCloseStrategy _windowCloseStrategy;

        private readonly ILogger _logger = LoggerFactory.GetLogger<OnboardingUpsellPageViewModel>();
        /// <summary>
        /// Holds the current navigate-back registration made in Register; assigning a new one
        /// disposes the previous one, so at most one is active, and Dispose releases the last.
        /// </summary>
        private readonly SerialDisposable _navigateBackReset = new SerialDisposable();
        /// <summary>
        /// Starts true so the page is visible on first display; every close message sets it false.
        /// </summary>
        private bool _isHtmlPageVisible = true;

        public OnboardingUpsellPageViewModel(INavigationService navigationService, IUserRegistrationFlow registrationFlow,
            IEmbeddedBrowserStrategy upsellFlow, IInternetConnectionFeed connectionFeed, IViewResolver viewResolver,
            IUrlParamsFactory urlParamsFactory, IUrlFactory urlFactory, ICurrentUserSettings userSettings,
            IClock clock, ITaskRunner taskRunner, ISmartScanFlow smartScanFlow,
            IMainWindowModel mainWindowModel, IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory)
            : base(connectionFeed, viewResolver)
        {
            _navigationService = navigationService;
            _registrationFlow = registrationFlow;
            _upsellFlow = upsellFlow;
            _urlFactory = urlFactory;
            _taskRunner = taskRunner;
            _urlParamsFactory = urlParamsFactory;
            _smartScanFlow = smartScanFlow;
            _mainWindowModel = mainWindowModel;
            _windowCloseStrategy = closeStrategyFactory.Create("onboarding_upsell_close");

            // Shows the page again after the purchase flow, because OnCloseHtmlView hid it before
            // starting that flow.
            _upsellFlow.Finishing += (sender, args) =>
            {
                IsHtmlPageVisible = true;
            };

            // Recorded when the view model is constructed, not when the view is displayed, and
            // uses local clock time.
            userSettings.Write(SettingsSections.TransientState, "AfterInstallPageShown",
                clock.Now);

            // The initial URL is built without the logged-in parameters.
            SetupOnboardingUrl();

            // OK runs through the same close handling as a message from the page, with fresh event
            // args.
            OkCommand = new DelegateCommand(() => OnCloseHtmlView(this, new CloseHtmlViewEventArgs()));
        }

        public bool IsHtmlPageVisible
        {
            get
            {
                return _isHtmlPageVisible;
            }

            set
            {
                SetProperty(ref _isHtmlPageVisible, value);
            }
        }

        public override System.Windows.Input.ICommand OkCommand { get; }

        /// <summary>
        /// Pushes the close strategy before base handling; OnStartHidingView pops the same
        /// instance.
        /// </summary>
        public override void OnViewIsShown()
        {
            _mainWindowModel.PushCloseStrategy(_windowCloseStrategy);

            base.OnViewIsShown();
        }

        public override void OnStartHidingView(object newViewModel)
        {
            _mainWindowModel.PopCloseStrategy(_windowCloseStrategy);

            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Hides the page first, so the flows that show it again later (purchase and login) start
        /// from a hidden page. Each Info string selects one follow-up, and unknown strings go to
        /// the dashboard like "not now". Base handling runs after the follow-up has been started.
        /// </summary>
        protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
        {
            IsHtmlPageVisible = false;

            switch (args.Info)
            {
                case "free is chosen":
                    ChooseFree();
                    break;
                case "get prime":
                    _upsellFlow.RunAsync(_urlParamsFactory.CreatePurchaseUrlParams(UrlSource.SettingsPage));
                    break;
                case "have a license":
                    Register();
                    break;
                case "not now":
                    _navigationService.NavigateToDashboard();
                    break;
                // Navigates to the main page before starting the scan flow.
                case "smart scan":
                    _navigationService.NavigateToMainPage();
                    _smartScanFlow.Start();
                    break;
                default:
                    _navigationService.NavigateToDashboard();
                    break;
            }

            base.OnCloseHtmlView(sender, args);
        }

        /// <summary>
        /// On a load error, logs it and falls back to the after-install page.
        /// </summary>
        protected override void OnHtmlErrorReceived(object sender, HtmlErrorEventArgs args)
        {
            _logger.Error("Failed to show the onboarding upsell: {Error}", args.Error);
            _navigationService.NavigateTo<AfterInstallPageViewModel>();

            base.OnHtmlErrorReceived(sender, args);
        }

        /// <summary>
        /// Only the navigate-back registration is released here; base disposal follows.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _navigateBackReset.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Example: with loggedIn false, null extra params are passed. With loggedIn true, the
        /// empty page is set first, then a URL built with license_id set to onboarding.
        /// </summary>
        private void SetupOnboardingUrl(bool loggedIn = false)
        {
            if (loggedIn)
            {
                // Setting up empty page for frame then to have sync data source for frame and logged in flag.
                SetupUrl(UrlDetails.EmptyPage);
            }

            var urlParams = _urlParamsFactory.CreateOnboardingUrlParams(
                loggedIn ? new Dictionary<string, string> { { "license_id", "onboarding" } } : null);
            SetupUrl(_urlFactory.Create(urlParams));
        }

        private void Register()
        {
            // Telemetry is sent before any navigation or login work starts.
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "f2p_ai-login" });

            // While login runs, navigating back returns to this page. The handler then replaces
            // its own registration with one made from null, so the SerialDisposable disposes it
            // and it fires once.
            _navigateBackReset.Disposable = _navigationService.RegisterNavigateBack(() =>
            {
                _navigationService.NavigateTo<OnboardingUpsellPageViewModel>();
                _navigateBackReset.Disposable = _navigationService.RegisterNavigateBack(null);
            });

            // Login runs on a thread-pool thread; its result is applied through UiThreadDispatcher
            // because it changes bound state and the page URL.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                UserRegistrationFlowResult result = await _registrationFlow.LoginUserAsync();

                UiThreadDispatcher.Invoke(() =>
                {
                    // Only a ProfileUpdated result reloads the page as logged in; any other result
                    // shows the page again with the current URL.
                    if (result == UserRegistrationFlowResult.ProfileUpdated)
                    {
                        SetupOnboardingUrl(true);
                    }

                    IsHtmlPageVisible = true;
                });
            });
        }

        /// <summary>
        /// Sends the continue-free click, then moves on to the after-install page.
        /// </summary>
        private void ChooseFree()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "f2p_ai-continue_free" });

            _navigationService.NavigateTo<AfterInstallPageViewModel>();
        }
    }
}
