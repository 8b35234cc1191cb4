/*
 * Runs the HTML plans and purchase page and decides when a trial page may replace it. On show it
 * reads close-offer values from the URL query, clears the trial-tracking flags, shows the overlay
 * and keeps _isPro in step with the license feed. On hide it may select the Privacy tab or open
 * the dashboard for a user who is now paid, then resets the page to the Init URL, drops the
 * subscription and hides the overlay. The base class's URL setup hooks make a non-Init URL wait
 * for an Init load, build a handler that reloads once on listed navigation errors, and remember
 * the source and the last plan URL. Close, configuration and telemetry messages from the page feed
 * the flags that TryToShowTrial checks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DryIoc;
using DryIocAttributes;
using Serilog;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.Licensing;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainMenu;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html
{
    /// <summary>
    /// Exported both under its own type and as IPlansPageViewModel; RegisterPageViewModel takes the
    /// interface to send this page back to its Init URL when it hides.
    /// </summary>
    [ExportEx]
    [ExportEx(typeof(IPlansPageViewModel))]
    public class PlansPageViewModel : HtmlViewModelBase, IPlansPageViewModel
    {
        /// <summary>
        /// Navigation status codes treated as transient: on a first try, a NavigateError with one
        /// of these reloads the page once instead of only logging an error.
        /// </summary>
        private const int InvalidCertificateStatus = -2146697191; // 0x800C0019
        private const int ProblemCheckingCertificateStatus = 6; // 0x00000006
        private const int ResourceNotFound = -2146697211; // 0x800C0005
        private const int TlsError = -2146697208; // 0x800C0008

        private readonly ILogger _logger = LoggerFactory.GetLogger<PlansPageViewModel>();
        private readonly HashSet<int> _internetErrorCodes = new HashSet<int>()
            {InvalidCertificateStatus, ProblemCheckingCertificateStatus, ResourceNotFound, TlsError};

        private readonly IHtmlEventsHandlerBuilder _htmlEventsHandlerBuilder;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly ICurrentUserSettings _userSettings;
        private readonly IUrlFactory _urlFactory;
        private readonly IMainMenuViewModel _mainMenu;
        private readonly INavigationService _navigationService;
        private readonly ILicenseServiceClient _licenseService;
        private readonly ILicenseModel _licenseModel;
        private readonly IMainContent _content;
        private readonly IRemainingIssuesHandling _fixRemaining;
        private readonly IOverlayModel _overlay;
        private readonly ISmartScanFlow _smartScanFlow;
        private readonly IPageLookup _pageLookup;
        /// <summary>
        /// Set by the page's "TrialDismissed" configuration and cleared on each show; while true,
        /// CanOfferTrial returns false.
        /// </summary>
        private bool _isTrialDismissed;
        /// <summary>
        /// Taken from close_offer_product in the query on show, and replaceable by the
        /// "CloseOfferProduct" configuration; TryToShowTrial passes it on as bundleId.
        /// </summary>
        private Maybe<string> _closeOfferProduct;
        /// <summary>
        /// Taken from close_offer_users in the query on show, and replaceable by "CloseOfferUsers";
        /// TryToShowTrial passes it on as users.
        /// </summary>
        private Maybe<uint> _closeOfferUsers;
        /// <summary>
        /// Created in OnShowView and disposed in OnStartHidingView, so show and hide calls must
        /// come in pairs.
        /// </summary>
        private IDisposable _tokenSubscription;
        private bool _isPro;
        /// <summary>
        /// Becomes true once an Init URL has been set up; until then
        /// EnsureInitializationIsScheduled sends an Init setup ahead of any other URL.
        /// </summary>
        private bool _isInitializationScheduled;

        /// <summary>
        /// Recomputed only when one of the five plan URL types in SetSourceFlagsForGetPrimeUrl is
        /// set up; other URL types leave these values as they were.
        /// </summary>
        private bool _isFromSmartScan;
        /// <summary>
        /// Remembered for "change plan" closes. A plan URL set up through SetupUrl stores it with
        /// High priority. After that the priority never falls below High, so later in-page
        /// navigations no longer replace it.
        /// </summary>
        private Uri _lastPlanUrl;
        private bool _isFromGetPrimeOrGetPro;
        private bool _isFromOnboardingUpsell;
        private bool _wasProBefore;
        private PlanUrlPriority _lastPlanUrlPriority;
        /// <summary>
        /// Last non-None source seen in URL setup, reused for URLs without a source and for the
        /// trial URL; cleared when an Init URL is set up.
        /// </summary>
        private UrlSource _lastSource;
        /// <summary>
        /// Set by purchase-screen telemetry and cleared on show; while any of the three is set, no
        /// trial is offered.
        /// </summary>
        private bool _reviewBuyShown;
        private bool _billingDetailsShown;
        private bool _paypalShown;

        public PlansPageViewModel(
            IHtmlEventsHandlerBuilder htmlEventsHandlerBuilder,
            ITelemetryServiceClient telemetryService,
            ICurrentUserSettings userSettings,
            IInternetConnectionFeed connectionFeed,
            IUrlFactory urlFactory,
            IViewResolver viewResolver,
            IMainMenuViewModel mainMenu,
            INavigationService navigationService,
            ILicenseServiceClient licenseService,
            ILicenseModel licenseModel,
            IMainContent content,
            IRemainingIssuesHandling fixRemaining,
            IOverlayModel overlay,
            ISmartScanFlow smartScanFlow,
            IPageLookup pageLookup)
            : base(connectionFeed, viewResolver)
        {
            _htmlEventsHandlerBuilder = htmlEventsHandlerBuilder;
            _telemetryService = telemetryService;
            _userSettings = userSettings;
            _urlFactory = urlFactory;
            _mainMenu = mainMenu;
            _navigationService = navigationService;
            _licenseService = licenseService;
            _licenseModel = licenseModel;
            _content = content;
            _fixRemaining = fixRemaining;
            _overlay = overlay;
            _smartScanFlow = smartScanFlow;
            _pageLookup = pageLookup;
        }

        /// <summary>
        /// The OK command raises Closing with EventArgs.Empty, with no close info, so
        /// PlansPostOnCloseHtmlView actions do not run.
        /// </summary>
        public override System.Windows.Input.ICommand OkCommand => GetCommand("OkCommand", () => Closing?.Invoke(this, EventArgs.Empty));

        public event EventHandler Closing;

        /// <summary>
        /// Interface entry point; passes a null previous view model to the override.
        /// </summary>
        public void OnShowView()
        {
            OnShowView(null);
        }

        /// <summary>
        /// Close-offer values are read from the current query before anything else, so
        /// configuration sent by the page later overwrites them. The license subscription starts
        /// only here.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _closeOfferProduct = GetCloseOfferProduct(Url.Query);
            _closeOfferUsers = GetCloseOfferUsers(Url.Query);
            TrialOnShowView();
            _overlay.Show();
            _tokenSubscription = _licenseModel.LicenseFeed.Subscribe(UpdateLic);
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// PlansOnStartHidingView runs first so it still sees this session's source flags and
        /// _isPro. The page is then reset to the Init URL, which clears the saved source and
        /// preloads GetPlansPage before the subscription is disposed.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            PlansOnStartHidingView();
            SetupUrl(UrlParams.Init);
            _tokenSubscription.Dispose();
            _overlay.Hide();
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Returns true only if a plans URL is showing in the main content or the query has
        /// show_trial, the user is not paid, there is a connection and CanOfferTrial allows it. In
        /// that case the content switches to the Trial URL, carrying the saved source and
        /// close-offer values. Exceptions are logged and give false.
        /// </summary>
        public bool TryToShowTrial()
        {
            try
            {
                var isPlansPageVisible = _pageLookup.IsPlansUrlType(_content.CurrentUrl);
                if (!isPlansPageVisible && !HasShowTrialParameter(Url.Query))
                    return false;

                if (!_isPro && IsConnected && CanOfferTrial())
                {
                    _content.CurrentUrl = UrlType.Trial;
                    var urlParams = new UrlParams { Type = UrlType.Trial };

                    // A None source is left off, so the factory's own default applies.
                    if (_lastSource != UrlSource.None)
                        urlParams.Source = _lastSource;

                    // Example: close_offer_product=abc and close_offer_users=5 in the query give a
                    // Trial URL with bundleId=abc and users=5; "D" prints the number as plain
                    // decimal digits.
                    _closeOfferProduct.MatchSome(product => urlParams = urlParams.WithParam("bundleId", product));
                    _closeOfferUsers.MatchSome(users => urlParams = urlParams.WithParam("users", users.ToString("D")));
                    SetupUrl(urlParams);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to show trial page");
            }
            return false;
        }

        /// <summary>
        /// Runs every step even when stopLoading is true. SetupEventHandler clears the saved source
        /// for Init before OverrideNoneWithLastUrlSource reads it. SetSourceFlagsForGetPrimeUrl
        /// runs before the override, so a plan URL with source None gets all source flags false.
        /// </summary>
        protected override void OnBeforeUrlSetup(IUrlDetails urlDetails, out bool stopLoading)
        {
            stopLoading = EnsureInitializationIsScheduled(urlDetails);
            SetupEventHandler(urlDetails.Type);
            SetSourceFlagsForGetPrimeUrl(urlDetails);
            OverrideNoneWithLastUrlSource(urlDetails);
        }

        /// <summary>
        /// StorePlanUrl reads Url after the base has set it; an Init URL also starts preloading the
        /// GetPlansPage view.
        /// </summary>
        protected override void OnAfterUrlSetup(IUrlDetails urlDetails)
        {
            StorePlanUrl(urlDetails.Type);
            PreloadGetPlansPageForInitUrlType(urlDetails.Type);
        }

        /// <summary>
        /// A "change plan" close stays inside the page and raises no Closing event. Any other info
        /// first raises Closing with the args and then runs PlansPostOnCloseHtmlView.
        /// </summary>
        protected override void OnCloseHtmlView(object sender, CloseHtmlViewEventArgs args)
        {
            _logger.Debug("CloseHtml is called with parameter \"{Info}\"", args.Info);
            if (IsChangingPlanOnCloseHtmlView(args))
                return;

            Closing?.Invoke(this,args);
            PlansPostOnCloseHtmlView(args);
        }

        /// <summary>
        /// Mirrors the page's own title bar visibility onto MainContentViewModel.
        /// </summary>
        protected override void OnTitlebarVisibilityChanged(object sender, TitlebarVisibilityEventArgs e)
        {
            GetViewModel<MainContentViewModel>().IsHtmlTitlebarShown = e.IsVisible;
        }

        /// <summary>
        /// Handles three configuration names sent by the page. For TrialDismissed, a value that
        /// does not parse is logged and leaves trialDismissed false, so the flag is cleared. A
        /// blank CloseOfferProduct, or a CloseOfferUsers value that is not an unsigned integer (for
        /// example "-1" or "abc"), is logged and keeps the earlier value. Unknown names only log a
        /// warning.
        /// </summary>
        protected override void OnConfigurationChanged(object sender, HtmlConfigurationEventArgs e)
        {
            var name = e.Name;
            var value = e.Value;
            _logger.Debug("OnSetConfiguration is called with parameter \"{Name}\" = \"{Value}\"", name, value);

            switch (name)
            {
                case "TrialDismissed":
                    if (!bool.TryParse(value, out var trialDismissed))
                        _logger.Error("Parsing value failed in OnSetConfiguration called with parameter \"{Name}\" = \"{Value}\"", name, value);
                    _isTrialDismissed = trialDismissed;
                    break;

                case "CloseOfferProduct":
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        _logger.Error("Invalid product configured for close offer in OnSetConfiguration : \"{Name}\" = \"{Value}\"", name, value);
                        return;
                    }
                    _closeOfferProduct = value;
                    break;

                case "CloseOfferUsers":
                    if (!uint.TryParse(value, out uint closeOfferUsers))
                    {
                        _logger.Error("Invalid users configured for close offer in OnSetConfiguration : \"{Name}\" = \"{Value}\"", name, value);
                        return;
                    }
                    _closeOfferUsers = closeOfferUsers;
                    break;

                default:
                    _logger.Warning("Unknown property in OnSetConfiguration called with parameter \"{Name}\" = \"{Value}\"", name, value);
                    break;
            }
        }

        /// <summary>
        /// The base handling runs first, then purchase tracking, then the purchase-step flags used
        /// by CanOfferTrial.
        /// </summary>
        protected override void OnHtmlTelemetryEvent(object sender, HtmlTelemetryEventArgs args)
        {
            base.OnHtmlTelemetryEvent(sender, args);
            TrackOnPurchase(args);
            TrialOnHtmlTelemetryEvent(args);
        }

        /// <summary>
        /// Only the key's presence counts: show_trial=0 or show_trial=false also returns true.
        /// </summary>
        private bool HasShowTrialParameter(string query)
        {
            return query != null && HttpUtility.ParseQueryString(query)["show_trial"] != null;
        }

        /// <summary>
        /// Needs the exact event name, and the attributes must contain the literal text
        /// "section":"done_page". The text is matched as written, so the same JSON with a space
        /// after the colon does not match.
        /// </summary>
        private void TrackOnPurchase(HtmlTelemetryEventArgs args)
        {
            if (args.EventName != "Spotlight Purchase Screens" || !(args.Attributes?.Contains("\"section\":\"done_page\"") ?? false))
                return;
            _logger.Debug("Received purchase done event");
            _licenseService.TrackPurchase();
        }

        private void UpdateLic(ILicense lic)
        {
            // Keeps _isPro current for TryToShowTrial, PlansOnStartHidingView and the
            // _wasProBefore snapshot.
            _isPro = lic.IsPaid();
        }

        /// <summary>
        /// Builds the URL details through the factory and passes them to the public SetupUrl.
        /// </summary>
        private void SetupUrl(UrlParams urlParams) => SetupUrl(_urlFactory.Create(urlParams));

        /// <summary>
        /// Builds a new handler for each URL setup, so isFirstTry starts true for every URL.
        /// Example: the first load fails with TlsError, so the error is reported, isFirstTry
        /// becomes false and the same Url is reloaded. If that reload completes, DocumentComplete
        /// reports the PlansPageOnSecondTry screen and sets the flag back. If the reload fails
        /// again, the error branch logs the failure and resets the flag.
        /// </summary>
        private void SetupEventHandler(UrlType urlType)
        {
            ClearLastSavedSourceForInitUrlType(urlType);
            var isFirstTry = true;
            EventsHandler = _htmlEventsHandlerBuilder
                .WithDocumentComplete((url, _) =>
                {
                    _logger.Debug("DocumentComplete for type {UrlType} is called with url \"{Url}\"", urlType, url);
                    if (isFirstTry) return;
                    isFirstTry = true;
                    _telemetryService.ShowScreen(new TelemetryShowScreenArgs {ViewKey = "PlansPageOnSecondTry"});
                })
                .WithNavigated(OnNavigated)
                .WithNavigateError((url, status) =>
                {
                    // Codes outside the set fail at once, even on a first try.
                    if (isFirstTry && _internetErrorCodes.Contains(status))
                    {
                        _logger.Information("NavigateError with status code {Status} while opening page at {Url}. Reloading page...", status, url);
                        SendTelemetryError($"NavigateError with status code {status} while opening page at {url}. Reloading page...");
                        isFirstTry = false;
                        // Needed to reload the page when Url did not change
                        RaisePropertyChanged(nameof(Url));
                        return;
                    }
                    isFirstTry = true;
                    _logger.Error("NavigateError with status code {Status} while opening page at {Url}",status, url);
                    SendTelemetryError($"NavigateError with status code {status} while opening page at {url}");
                })
                .Build();
        }

        /// <summary>
        /// Sends the message as an "Application" error to the telemetry service.
        /// </summary>
        private void SendTelemetryError(string message)
        {
            _telemetryService.Error(new TelemetryErrorArgs
            {
                Component = "Application",
                Message= message
            });
        }

        /// <summary>
        /// A missing query, missing key or whitespace-only value gives None.
        /// </summary>
        private Maybe<string> GetCloseOfferProduct(string query)
        {
            if (query == null)
                return Maybe<string>.None;

            var product = HttpUtility.ParseQueryString(query)["close_offer_product"];
            return !string.IsNullOrWhiteSpace(product) ? Maybe<string>.Some(product) : Maybe<string>.None;
        }

        /// <summary>
        /// A missing key gives null, which fails uint.TryParse and yields None, as do negative or
        /// non-numeric values; "5" gives Some(5).
        /// </summary>
        private Maybe<uint> GetCloseOfferUsers(string query)
        {
            if (query == null)
                return Maybe<uint>.None;

            if (!uint.TryParse(HttpUtility.ParseQueryString(query)["close_offer_users"], out uint users))
            {
                return Maybe<uint>.None;
            }
            return Maybe<uint>.Some(users);
        }

        /// <summary>
        /// Only Init URL setups start the GetPlansPage preload.
        /// </summary>
        private void PreloadGetPlansPageForInitUrlType(UrlType urlType)
        {
            if (urlType == UrlType.Init)
            {
                PreloadViewAsync("GetPlansPage", 2);
            }
        }

        /// <summary>
        /// Returns true, stopping the current load, when a non-Init URL arrives before any Init
        /// setup. In that case an Init setup is issued first and then the requested details are set
        /// up again through the base. Once the flag is true, it stays true for this instance.
        /// </summary>
        private bool EnsureInitializationIsScheduled(IUrlDetails urlDetails)
        {
            if (urlDetails.Type == UrlType.Init)
            {
                _isInitializationScheduled = true;
            }
            if (!_isInitializationScheduled)
            {
                SetupUrl(UrlParams.Init);
                base.SetupUrl(urlDetails);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts only when the user is paid at hide time. The Privacy tab is selected only if the
        /// plan was opened from GetPrime or GetPro while the user was not yet paid. The dashboard
        /// is opened if it came from the onboarding upsell.
        /// </summary>
        private void PlansOnStartHidingView()
        {
            Logger.Debug("OnHideView: source is get prime or get pro button = {IsFromGetPrimeOrGetPro}, IsPro = {IsPro}, WasProBefore = {WasProBefore}", _isFromGetPrimeOrGetPro, _isPro, _wasProBefore);
            if (!_isPro) return;
            if (_isFromGetPrimeOrGetPro && !_wasProBefore)
            {
                _mainMenu.SelectTab(Category.Privacy);
            }
            if (_isFromOnboardingUpsell)
            {
                _navigationService.NavigateToDashboard();
            }
        }

        /// <summary>
        /// For the five plan URL types, each source flag is recomputed from this URL's source, and
        /// _isPro at this moment is saved for PlansOnStartHidingView.
        /// </summary>
        private void SetSourceFlagsForGetPrimeUrl(IUrlDetails urlDetails)
        {
            switch (urlDetails.Type)
            {
                case UrlType.VpnPlan:
                case UrlType.OneYearPlan:
                case UrlType.OneMonthPlan:
                case UrlType.SecureBrowserSettingsPlan:
                case UrlType.SystemSpeedUpSettingsPlan:
                    _isFromSmartScan = urlDetails.Source == UrlSource.GetPlansFull;
                    _isFromGetPrimeOrGetPro = urlDetails.Source == UrlSource.GetPrime || urlDetails.Source == UrlSource.GetPro;
                    _isFromOnboardingUpsell = urlDetails.Source == UrlSource.OnboardingUpsell;
                    _wasProBefore = _isPro;
                    break;
            }
        }

        /// <summary>
        /// Stores the URL just set up and raises its priority to High, so OnNavigated stops
        /// replacing it.
        /// </summary>
        private void StorePlanUrl(UrlType urlType)
        {
            if (_pageLookup.IsPlansUrlType(urlType))
            {
                _lastPlanUrlPriority = PlanUrlPriority.High;
                _lastPlanUrl = Url;
            }
        }

        /// <summary>
        /// Keeps a plan URL the page navigated to by itself, but only while no High-priority URL
        /// has been stored.
        /// </summary>
        private void OnNavigated(Uri url)
        {
            if (_lastPlanUrlPriority < PlanUrlPriority.High && _pageLookup.IsPlansUrlType(url))
            {
                _lastPlanUrlPriority = PlanUrlPriority.Low;
                _lastPlanUrl = url;
            }
        }

        /// <summary>
        /// Declaration order matters: OnNavigated relies on Low comparing below High.
        /// </summary>
        private enum PlanUrlPriority { Low, High }

        /// <summary>
        /// A "change plan" close is always consumed. With no stored plan URL the browser goes back
        /// in history. A stored URL equal to EmptyUri causes no navigation; any other stored URL is
        /// loaded again through a blank page.
        /// </summary>
        private bool IsChangingPlanOnCloseHtmlView(CloseHtmlViewEventArgs args)
        {
            if (args.Info == "change plan")
            {
                if (_lastPlanUrl == null)
                {
                    Url = new Uri("javascript:history.back();");
                }
                else if (!EmptyUri.Equals(_lastPlanUrl))
                {
                    // If we are in a single page application, just navigating to the page will not cause a page refresh.
                    // In order to force a refresh, navigate to 'about:blank' first.
                    Url = EmptyUri;
                    Url = _lastPlanUrl;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// "fix" finishes remaining fixes only when the plan was opened from a GetPlansFull source.
        /// "start_smart_scan" opens the dashboard before starting the scan; any other info does
        /// nothing.
        /// </summary>
        private void PlansPostOnCloseHtmlView(CloseHtmlViewEventArgs args)
        {
            switch (args.Info)
            {
                case "fix":
                    if (_isFromSmartScan)
                        _fixRemaining.FixRemainingAfterLogin(true);
                    break;

                case "start_smart_scan":
                    _navigationService.NavigateToDashboard();
                    _smartScanFlow.Start();
                    break;
            }
        }

        /// <summary>
        /// Example: a plan URL with source GetPro stores GetPro, and a later URL with source None
        /// is given GetPro.
        /// </summary>
        private void OverrideNoneWithLastUrlSource(IUrlDetails urlDetails)
        {
            if (urlDetails.Source == UrlSource.None)
                urlDetails.OverrideSource(_lastSource);
            else
                _lastSource = urlDetails.Source;
        }

        private void ClearLastSavedSourceForInitUrlType(UrlType urlType)
        {
            if (urlType == UrlType.Init)
                _lastSource = UrlSource.None;
        }

        /// <summary>
        /// Only events whose name contains "Purchase Screens" and that have attributes count. The
        /// first keyword found wins, so attributes with both review_buy and paypal set only
        /// _reviewBuyShown. The flags stay set until the next show.
        /// </summary>
        private void TrialOnHtmlTelemetryEvent(HtmlTelemetryEventArgs args)
        {
            if (string.IsNullOrEmpty(args.EventName) || string.IsNullOrEmpty(args.Attributes) || !args.EventName.Contains("Purchase Screens"))
                return;

            if (args.Attributes.Contains("review_buy"))
                _reviewBuyShown = true;
            else if (args.Attributes.Contains("billing_details"))
                _billingDetailsShown = true;
            else if (args.Attributes.Contains("paypal"))
                _paypalShown = true;
        }

        /// <summary>
        /// Resets the per-visit trial blockers; called on every show, so a new visit can offer the
        /// trial again.
        /// </summary>
        private void TrialOnShowView()
        {
            _reviewBuyShown = false;
            _billingDetailsShown = false;
            _paypalShown = false;
            _isTrialDismissed = false;
        }

        /// <summary>
        /// TrialApplied is read from the Application settings section with false as its default. A
        /// trial is offered only if it was not applied and not dismissed, no purchase step has been
        /// seen, and the plan did not come from the onboarding upsell.
        /// </summary>
        private bool CanOfferTrial()
        {
            var trialApplied = _userSettings.Read(SettingsSections.Application, "TrialApplied", false);
            var stopEvents = _billingDetailsShown || _paypalShown || _reviewBuyShown;

            var canOffer = !trialApplied && !_isTrialDismissed && !stopEvents && !_isFromOnboardingUpsell;

            Logger.Information("Can offer trial: {CanOfferTrial}", canOffer);
            return canOffer;
        }
    }
}
