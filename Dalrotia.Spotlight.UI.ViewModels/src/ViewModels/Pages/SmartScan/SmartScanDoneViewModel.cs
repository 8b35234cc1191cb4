/*
 * Drives the page shown after a smart scan fixing run. On show it copies the resolved and
 * unresolved items from the fixing result, each sorted by category. Only when the page is reached
 * from the fixing page does it also set a promo type from the license used for the run. Visibility
 * flags, the title, the button label and the grid proportions are all computed from those two
 * lists and that promo type. Commands fix the remaining items (directly or through an upsell),
 * open a details page, or go to the dashboard through an optional trial offer, feedback modal and
 * restart prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using EventArgs = System.EventArgs;
using Dalrotia.Spotlight.UI.Common.Url;
using System.Reactive.Concurrency;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public class SmartScanDoneViewModel : ViewModel
    {
        /// <summary>
        /// Used for the NonIntrusive title and as the fallback when a title needs a license name
        /// but none is available.
        /// </summary>
        private const string DefaultTitleLocId = "SmartScanDoneDefaultTitle";

        private readonly IFeedbackFlow _feedbackFlow;
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;
        private readonly ISmartFixingResult _smartFixingResult;
        private readonly ILicenseServiceClient _licenseService;
        private readonly IFixingPrerequisite _fixingPrerequisite;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IMessageBox _messageBox;
        private readonly IPromoTypeProvider _promoTypeProvider;
        private readonly IViewResolver _viewResolver;
        private readonly INavigationService _navigationService;
        private readonly IHighlightedSmartScanFindings _highlightedSmartScanFindings;
        private readonly ISmartScanGracePeriodLogic _gracePeriodLogic;
        private readonly ISmartScanTrialOffer _trialOffer;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;

        /// <summary>
        /// Keeps its previous value unless OnShowView sees the fixing page as the previous view
        /// model, so returning from the details page keeps the current promo state.
        /// </summary>
        private PromoType _promoType;

        /// <summary>
        /// Set from the main license being Pro, in GoToDashboardAsync and OnLicenseChanged, and
        /// cleared on hide; while true, FixRemaining skips the upsell and fixes directly.
        /// </summary>
        private bool _isProLicenseJustBought;

        public SmartScanDoneViewModel(
            IFeedbackFlow feedbackFlow,
            IAppCommandsDispatcher appCommandsDispatcher,
            ISmartFixingResult smartFixingResult,
            ILicenseServiceClient licenseService,
            IFixingPrerequisite fixingPrerequisite,
            IUpsellFlow upsellFlow,
            IMessageBox messageBox,
            IPromoTypeProvider promoTypeProvider,
            IViewResolver viewResolver,
            INavigationService navigationService,
            IHighlightedSmartScanFindings highlightedSmartScanFindings,
            ISmartScanGracePeriodLogic gracePeriodLogic,
            IRemainingIssuesHandling fixRemaining,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            ISmartScanTrialOffer trialOffer,
            IReadOnlyProductFeatureSet productFeatureSet,
            [ImportEx("UiScheduler")] IScheduler uiScheduler) : base(telemetry, translator)
        {
            _feedbackFlow = feedbackFlow;
            _appCommandsDispatcher = appCommandsDispatcher;
            _smartFixingResult = smartFixingResult;
            _licenseService = licenseService;
            _fixingPrerequisite = fixingPrerequisite;
            _upsellFlow = upsellFlow;
            _messageBox = messageBox;
            _promoTypeProvider = promoTypeProvider;
            _viewResolver = viewResolver;
            _navigationService = navigationService;
            _highlightedSmartScanFindings = highlightedSmartScanFindings;
            _gracePeriodLogic = gracePeriodLogic;
            _trialOffer = trialOffer;
            _productFeatureSet = productFeatureSet;
            GoToDashboardCommand = new AsyncCommand(GoToDashboardAsync);
            LanguageDependentProperties.AddRange(new[] { nameof(Title), nameof(FixRemainingBtnLabel), nameof(FixedIssues), nameof(RemainingIssues) });

            // Empty sequences keep the Any and Count based properties from failing before the
            // first OnShowView assigns real lists.
            FixedIssues = Enumerable.Empty<FixedFindingViewModel>();
            RemainingIssues = Enumerable.Empty<FixedFindingViewModel>();

            fixRemaining.ProceedFixRemaining += ProceedFixRemaining;

            // The button label depends on the main license, so each value from the feed re-raises
            // it on the UI scheduler; the subscription is registered for disposal with the view
            // model.
            RegisterDisposable(_licenseService.MainLicenseFeed
                .ObserveOn(uiScheduler)
                .Subscribe(_ => RaisePropertyChanged(nameof(FixRemainingBtnLabel))));
        }

        #region Properties

        /// <summary>
        /// The two star weights end up in the ratio RI to FI. With 6 fixed and 3 remaining under
        /// Default, FI is 6/3+2=4 and RI is 3/3+4=5, so remaining gets 9/4=2.25 and fixed gets
        /// 9/5=1.8, a 5:4 split.
        /// </summary>
        public GridLength RemainingRatio => new GridLength(FI.IsNearlyZero() ? 0 : (RI + FI) / FI, GridUnitType.Star);

        public GridLength FixedRatio => new GridLength(RI.IsNearlyZero() ? 0 : (RI + FI) / RI, GridUnitType.Star);

        public bool HasFixed => FixedIssues.Any();
        public bool HasOnlyFixed => HasFixed && !IsRemainingShown;

        /// <summary>
        /// The remaining list appears only under the Default promo; NonIntrusive shows a banner
        /// instead until ShowMore switches it.
        /// </summary>
        public bool IsRemainingShown => PromoType == PromoType.Default && RemainingIssues.Any();

        public bool AreResultsShown => HasFixed || IsRemainingShown;

        public bool IsFixRemainingBannerShown => PromoType == PromoType.NonIntrusive && RemainingIssues.Any();

        public bool IsPaidUpsellShown
        {
            get
            {
                var license = _smartFixingResult.UsedLicense;
                return RemainingIssues.Any() && PromoType != PromoType.Disabled && license.IsPro() && !license.IsAdFree();
            }
        }

        /// <summary>
        /// With the remaining list shown, the icon also needs IsEnoughPlaceToShow, which fails at 8
        /// or more items in total.
        /// </summary>
        public bool IsDoneIconShown => (!RemainingIssues.Any()
                                        || IsFixRemainingBannerShown
                                        || (IsPaidUpsellShown && PromoType == PromoType.Default))
                                       && IsEnoughPlaceToShow();

        public bool IsOutlyingSkipButtonShown => !IsPaidUpsellShown;

        public string Title => TranslateWithLicenseName(GetTitleLocId(), DefaultTitleLocId);

        public string FixRemainingBtnLabel
        {
            get
            {
                // The paid upsell label is checked first, so it wins even when the Pro promotion
                // feature is on.
                if (IsPaidUpsellShown) return Translation.Translate("SmartScanDoneFixRemainingBtnLabelZalneTia");
                if (_productFeatureSet.Contains("PromoteProProductInSmartScanUpsell") == true &&
                    !HasActivePaidOrTrialLicense())
                {
                    return Translation.Translate("SmartScanDoneFixMoreBtnLabel");
                }

                return Translation.Translate("SmartScanDoneFixRemainingBtnLabel");
            }
        }

        public IEnumerable<FixedFindingViewModel> FixedIssues { get; set; }
        public IEnumerable<FixedFindingViewModel> RemainingIssues { get; set; }

        /// <summary>
        /// Count()/3 is integer division, so 5 items add 1. The constant adds 2 when anything is
        /// fixed, otherwise 0.01.
        /// </summary>
        private double FI => FixedIssues.Count() / 3 + (HasFixed ? 2 : 0.01);

        /// <summary>
        /// Same rule as FI, but adds 4 when the remaining list is shown; with 3 remaining hidden
        /// the value is 1.01.
        /// </summary>
        private double RI => RemainingIssues.Count() / 3 + (IsRemainingShown ? 4 : 0.01);

        private PromoType PromoType
        {
            get { return _promoType; }
            // Almost every computed property reads the promo type, so any change re-raises them
            // all.
            set
            {
                _promoType = value;
                RaiseAllPropertiesChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand FixRemainingCommand => GetCommand(nameof(FixRemainingCommand), FixRemaining);
        public ICommand ShowDetailsCommand => GetCommand(nameof(ShowDetailsCommand), ShowDetails);

        public ICommand GoToDashboardCommand { get; }

        public ICommand ShowMoreCommand => GetCommand(nameof(ShowMoreCommand), ShowMore);

        #endregion

        /// <summary>
        /// The lists are copied into arrays so that the many Any and Count calls do not enumerate
        /// the fixing result again. The promo type is set before the telemetry variation is
        /// computed, because the variation reads it.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _licenseService.LicenseChanged += OnLicenseChanged;
            FixedIssues = _smartFixingResult.ResolvedItems.OrderBy(item => item.IssueCategory).ToArray();
            RemainingIssues = _smartFixingResult.UnresolvedItems.OrderBy(item => item.IssueCategory).ToArray();
            if (previousViewModel is SmartScanFixingViewModel) SetPromoType();
            RaiseAllPropertiesChanged();

            SetFeaturesForPlansPage();

            TelemetryService.ShowScreen(new TelemetryShowScreenArgs
            {
                ViewKey = _viewResolver.GetViewKey<SmartScanDoneViewModel>(),
                Variation = GetShowScreenVariation()
            });
        }

        /// <summary>
        /// Undoes what OnShowView attached, so the license handler only runs while the page is
        /// visible.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            _isProLicenseJustBought = false;
            _licenseService.LicenseChanged -= OnLicenseChanged;
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// The prerequisite check receives the same local function. Navigation happens right away
        /// when Check returns true; otherwise only Check holds the callback.
        /// </summary>
        public void ProceedFixRemaining()
        {
            void FixIssues()
            {
                _navigationService.NavigateTo<SmartScanFixingViewModel>();
            }

            // Also runs when the remaining-issues handler raises ProceedFixRemaining, which the
            // constructor subscribed to.
            if (_fixingPrerequisite.Check(FixIssues)) FixIssues();
        }

        internal async Task GoToDashboardAsync()
        {
            TelemetryService.ButtonClick("smart_scan_goto_StatusDashboard");
            
            //Perform a trial offer before triggering the other flows
            if (_trialOffer.IsSupported(TrialOfferSource.PartialFix) &&
                await _trialOffer.ShowTrialOfferAsync(TrialOfferSource.PartialFix) == TrialOfferResult.Redirect)
            {
                // A redirect from the trial offer ends the flow here, skipping the grace period,
                // feedback and navigation.
                return;
            }

            if (IsRemainingShown)
            {
                // Only evaluated when the remaining list was visible; a Pro main license at this
                // point also starts the grace period.
                _isProLicenseJustBought = _licenseService.GetMainLicense()?.License.IsPro() ?? false;

                // start grace period for PWU users
                if (_isProLicenseJustBought) _gracePeriodLogic.StartGracePeriod();
            }

            // Take(1) means this subscription navigates at most once, on the first Inactive state
            // after the feedback command completes.
            if (_feedbackFlow.IsDueToAskForFeedback)
            {
                // awaits when user submits feedback modal
                await _appCommandsDispatcher.DispatchAsync(
                    "ShowFeedbackCommand", FeedbackSource.SmartScan.ToString());

                // when user cancels feedback modal - state is switched to inactive
                _feedbackFlow.State
                    .Where(f => f == FeedbackFlowState.Inactive)
                    .Take(1)
                    .Subscribe(_ => NavigateToDashboard());
            }
            else
            {
                NavigateToDashboard();
            }
        }

        protected override void OnLanguageChanged()
        {
            // New arrays with the same items give bindings a new reference for the lists that are
            // registered as language dependent.
            FixedIssues = FixedIssues.ToArray();
            RemainingIssues = RemainingIssues.ToArray();
            base.OnLanguageChanged();
        }

        private bool IsEnoughPlaceToShow()
        {
            // For example, 5 fixed plus 3 remaining gives 8, which hides the done icon; with the
            // remaining list hidden the count does not matter.
            return !IsRemainingShown || FixedIssues.Count() + RemainingIssues.Count() < 8;
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            _isProLicenseJustBought = _licenseService.GetMainLicense()?.License.IsPro() ?? false;
        }

        private void FixRemaining()
        {
            var license = _licenseService.GetMainLicense()?.License;
            // Unlike SetPromoType, this uses the current main license rather than the license used
            // for the run.
            var promoType = _promoTypeProvider.GetPromoType(license);

            TelemetryService.ButtonClick("smart_scan_fix_remaining");

            if (promoType == PromoType.Disabled || _isProLicenseJustBought)
            {
                ProceedFixRemaining();
                return;
            }

            // The upsell is started without awaiting; fixing only continues through
            // ProceedFixRemaining.
            _upsellFlow.RunAsync(UrlSource.SmartScanMoreIssuesUpgradeToPro, null);
        }

        private void NavigateToDashboard()
        {
            // With a reboot pending, navigation moves into the dialog callback, where only the
            // Later answer reaches the dashboard.
            if (_smartFixingResult.RebootRequired)
            {
                _messageBox.Show(
                    MessageBoxDialog.DialogRestartRequired, OnRestartConfirmed);
                return;
            }

            _navigationService.NavigateToDashboard();
        }

        private void ShowMore()
        {
            // Only expands a NonIntrusive banner into the Default view; any other promo type is
            // left unchanged.
            if (PromoType != PromoType.NonIntrusive)
            {
                return;
            }

            PromoType = PromoType.Default;
        }

        private void ShowDetails()
        {
            TelemetryService.ButtonClick("smart_scan_show_details");
            var summaryScreen = _navigationService.NavigateTo<SmartScanResultCategoriesViewModel>();
            // The flag is set on the instance returned by navigation, after it has been navigated
            // to.
            summaryScreen.IsOnDonePage = true;
        }

        void SetFeaturesForPlansPage()
        {
            // Keeps one finding per issue type, taking the first in category order, and passes
            // ulong.MaxValue as the fourth argument.
            _highlightedSmartScanFindings.Set(RemainingIssues
                .GroupBy(findingVm => findingVm.IssueType)
                .Select(group => group.First())
                .Select(findingVm => new Finding(findingVm.IssueType, findingVm.Value, findingVm.State, ulong.MaxValue)));
        }

        private void OnRestartConfirmed(ModalDialogResultEventArgs args)
        {
            switch (args.Result)
            {
                // Restart is only logged here; any other result does nothing.
                case ModalDialogResult.Restart:
                    TelemetryService.ButtonClick("smart_scan_reboot_now");
                    break;
                case ModalDialogResult.Later:
                    TelemetryService.ButtonClick("smart_scan_reboot_later");
                    _navigationService.NavigateToDashboard();
                    break;
            }
        }

        private void SetPromoType()
        {
            PromoType = _promoTypeProvider.GetPromoType(_smartFixingResult.UsedLicense);
        }

        private string GetShowScreenVariation()
        {
            // No remaining items always reports no_upsell, whatever the promo type. Disabled and
            // other values fall to the default branch.
            if (!RemainingIssues.Any())
                return "no_upsell";
            switch (PromoType)
            {
                case PromoType.Default:
                    return IsPaidUpsellShown ? "default_paid_upsell" : "default_free_upsell";
                case PromoType.NonIntrusive:
                    return "default_paid_banner";
                default:
                    return "no_upsell";
            }
        }

        private string GetTitleLocId()
        {
            // Order matters. For example, with Default promo, no fixed items and no paid upsell,
            // the title is SmartScanDoneOnlyRemainingTitle. With fixed items and a paid upsell it
            // is SmartScanDonePaidUpsellRemainingTitle.
            if (PromoType == PromoType.Disabled || !RemainingIssues.Any())
            {
                return @"SmartScanDoneTitle";
            }

            if (PromoType == PromoType.NonIntrusive)
            {
                return DefaultTitleLocId;
            }

            if (!HasFixed)
            {
                return IsPaidUpsellShown ? DefaultTitleLocId : @"SmartScanDoneOnlyRemainingTitle";
            }

            return IsPaidUpsellShown ? @"SmartScanDonePaidUpsellRemainingTitle" : @"SmartScanDoneRemainingTitle";
        }

        private string TranslateWithLicenseName(string locId, string fallbackLocId)
        {
            var translatedStr = Translation.Translate(locId);
            // A string without the {0} placeholder is returned as is, with no license lookup.
            if (!translatedStr.Contains("{0}")) return translatedStr;

            var licenseName = _smartFixingResult.UsedLicense?.App?.DisplayText;
            if (!string.IsNullOrWhiteSpace(licenseName))
            {
                return string.Format(translatedStr, licenseName);
            }

            // The fallback translation is returned without formatting.
            return Translation.Translate(fallbackLocId);
        }

        private bool HasActivePaidOrTrialLicense()
        {
            // Reads the current main license, so the label can change when the license feed
            // updates.
            var license = _licenseService.GetMainLicense()?.License;

            return license.IsPro() || license.IsTrial();
        }
    }
}
