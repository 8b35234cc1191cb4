/*
 * Drives an embedded HTML app store page: it builds the page URL from user and license state,
 * reloads it when the color scheme, language or license features change, and hides it while a
 * purchase flow runs or while the feedback flow is not inactive. On construction it compares the
 * current license features with the set last saved as JSON in user settings. If they differ, it
 * saves the new set and asks for a refreshed page. When the page asks to open a plans page, the
 * request goes to the embedded purchasing strategy. Default purchase parameters are used when the
 * given URL is empty, invalid or not verified as secure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reactive;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Url;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Html;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.AppStore
{
    [ExportEx]
    [Navigation(Category.AppStore)]
    public sealed class AppStoreViewModel : HtmlViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IUrlFactory _urlFactory;
        private readonly IEmbeddedBrowserStrategy _purchasingStrategy;
        private readonly IUrlSecurityVerifier _urlSecurityVerifier;
        private readonly IUrlParamsFactory _urlParamsFactory;
        private readonly ICurrentUserSettings _currentUserSettings;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AppStoreViewModel>(Component.MainApp);

        public AppStoreViewModel(
            INavigationService navigationService,
            IUrlFactory urlFactory,
            IInternetConnectionFeed connectionFeed,
            IViewResolver viewResolver,
            IEmbeddedBrowserStrategy purchasingStrategy,
            IUrlSecurityVerifier urlSecurityVerifier,
            IUrlParamsFactory urlParamsFactory,
            IColorSchemeSelector colorScheme,
            IFeedbackFlow feedbackFlow,
            ILicenseFeatureProvider licenseFeatureProvider,
            ICurrentUserSettings currentUserSettings) : base(connectionFeed, viewResolver)
        {
            _navigationService = navigationService;
            _urlFactory = urlFactory;
            _purchasingStrategy = purchasingStrategy;
            _urlSecurityVerifier = urlSecurityVerifier;
            _urlParamsFactory = urlParamsFactory;
            _currentUserSettings = currentUserSettings;

            // Dismissing the store always goes to the dashboard, not back.
            OkCommand = new DelegateCommand(() => _navigationService.NavigateToDashboard());

            // The lambda below captures this local, so it is shared with the license update
            // handler. Example: saved set {A}, current {A, B} means the sets differ, so the new
            // set is saved and the first URL requests a refresh. Equal sets give a plain URL.
            var refreshPage = false;
            var allFeatures = licenseFeatureProvider.GetAllFeatures().ToHashSet();
            if (IsFeatureSetChanged(allFeatures))
            {
                // Saving before building the URL means a later construction with the same features
                // sees no change, so a change triggers one refresh only.
                StoreLastKnownFeatureSet(allFeatures);
                refreshPage = true;
            }
            SetupUrl(GetAppStoreUrl(refreshPage));

            // All subscriptions are disposed with the view model. Visibility is set by whichever
            // of the purchase or feedback events fired last, since each handler overwrites
            // IsHtmlPageVisible.
            RegisterDisposable(
                Observable.FromEventPattern<EmbeddedUpsellFlowStartedEventArgs>(purchasingStrategy, "Started")
                    .Subscribe(_ => IsHtmlPageVisible = false),
                Observable.FromEventPattern(purchasingStrategy, "Finishing")
                    .Subscribe(_ => IsHtmlPageVisible = true),
                Observable.FromEventPattern<ColorScheme>(colorScheme, "ColorSchemeChanged")
                    .Subscribe(_ => SetupUrl(GetAppStoreUrl())),
                feedbackFlow.State.Subscribe(state => IsHtmlPageVisible = state == FeedbackFlowState.Inactive),
                Observable.FromEventPattern(licenseFeatureProvider, "Updated").Subscribe(_ =>
                {
                    // On a license update the new set is saved and the page reloaded with a
                    // refresh, without comparing against the saved set. The assignment also sets
                    // the captured local.
                    StoreLastKnownFeatureSet(licenseFeatureProvider.GetAllFeatures().ToHashSet());
                    SetupUrl(GetAppStoreUrl(refreshPage = true));
                }));
        }

        public override ICommand OkCommand { get; }

        /// <summary>
        /// Starts true, so the page shows before any purchase or feedback event arrives.
        /// </summary>
        private bool _isHtmlPageVisible = true;
        public bool IsHtmlPageVisible
        {
            get => _isHtmlPageVisible;
            private set => SetProperty(ref _isHtmlPageVisible, value);
        }

        protected override void OnHtmlErrorReceived(object sender, HtmlErrorEventArgs args)
        {
            _logger.Error("Failed to show the app store page: {Error}", args.Error);
            // Navigation happens before the base handler runs, so the user leaves the page even if
            // base handling does more.
            _navigationService.NavigateBack();
            base.OnHtmlErrorReceived(sender, args);
        }

        protected override void OnOpenPlansPageRequested(object sender, OpenPlansPageEventArgs args)
        {
            // Built up front because every fallback branch below uses these default parameters
            // with the AppStore source.
            var getPrimeUrlParams =
                _urlParamsFactory.CreatePurchaseUrlParams(Common.Url.UrlSource.AppStore);
            if (string.IsNullOrEmpty(args.Url))
            {
                _logger.Information("Opening default plans page: url is empty");
                _purchasingStrategy.RunAsync(getPrimeUrlParams);
                return;
            }

            // A URL that is still not absolute after decoding, such as a bare relative path,
            // yields None and falls back to the defaults.
            DecodeUri(args.Url).Match(
                some: uri =>
                {
                    if (_urlSecurityVerifier.IsSecure(uri))
                    {
                        // A verified URL is opened as a plans page with source App rather than
                        // AppStore.
                        _purchasingStrategy.RunAsync(
                            new UrlDetails(uri, UrlType.PlansPage, Common.Url.UrlSource.App));
                    }
                    else
                    {
                        _logger.Error("Opening default plans page: url {Url} is not secure", args.Url);
                        _purchasingStrategy.RunAsync(getPrimeUrlParams);
                    }
                },
                none: () =>
                {
                    _logger.Error("Opening default plans page: url {Url} is invalid", args.Url);
                    _purchasingStrategy.RunAsync(getPrimeUrlParams);
                });
        }

        protected override void OnLanguageChanged()
        {
            SetupUrl(GetAppStoreUrl());
        }

        /// <summary>
        /// SetEquals ignores order and duplicates. A missing or unreadable stored value reads as an
        /// empty set, so any non-empty current set counts as changed.
        /// </summary>
        private bool IsFeatureSetChanged(HashSet<LicenseFeature> features)
        {
            var lastKnownFeatures = GetLastKnownFeatureSet();
            return !features.SetEquals(lastKnownFeatures);
        }

        private HashSet<LicenseFeature> GetLastKnownFeatureSet()
        {
            try
            {
                // A null result or any exception from reading or parsing gives an empty set
                // instead of failing construction.
                return JsonConvert.DeserializeObject<HashSet<LicenseFeature>>(
                    _currentUserSettings.Read<string>(
                        SettingsSections.AppStoreSection, "AppStoreLastKnownFeatures", string.Empty))
                    ?? new HashSet<LicenseFeature>();
            }
            catch (Exception)
            {
                return new HashSet<LicenseFeature>();
            }
        }

        private void StoreLastKnownFeatureSet(HashSet<LicenseFeature> features)
        {
            try
            {
                var serializedFeatures = JsonConvert.SerializeObject(features);
                _currentUserSettings.Write(
                    SettingsSections.AppStoreSection, "AppStoreLastKnownFeatures", serializedFeatures);
            }
            catch (Exception)
            {
                // The exception is swallowed and its details are not logged, so the stored set
                // stays stale and the next start may request another refresh.
                _logger.Error("Failed to store last known license features.");
            }
        }

        /// <summary>
        /// Without an argument no refresh is requested. This is used for language and color scheme
        /// reloads.
        /// </summary>
        private IUrlDetails GetAppStoreUrl(bool refreshPage = false) =>
            _urlFactory.Create(_urlParamsFactory.CreateAppStoreUrlParams(refreshPage));

        /// <summary>
        /// The string is URL-decoded before parsing, and only absolute URIs are accepted. The
        /// parsed Uri is converted to a Maybe holding it.
        /// </summary>
        private static Maybe<Uri> DecodeUri(string uriString) =>
            Uri.TryCreate(WebUtility.UrlDecode(uriString), UriKind.Absolute, out Uri uri)
                ? uri
                : Maybe<Uri>.None;
    }
}
