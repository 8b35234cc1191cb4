/*
 * Decides whether a free user may be offered a smart scan trial, then runs that offer. The offer
 * sends a popup telemetry event, shows an optional confirmation dialog and then starts the upsell
 * flow. IsSupported gates the offer, and ShowTrialOfferAsync maps the user's choice and the upsell
 * outcome to a TrialOfferResult. The SmartScanResolveTrialFlowPopup flag decides both whether the
 * dialog appears and how an unfinished upsell is reported.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Telemetry;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using DryIoc;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [Export(typeof(ISmartScanTrialOffer))]
    internal sealed class SmartScanTrialOffer: ISmartScanTrialOffer
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<SmartScanTrialOffer>(Component.SmartScan);
        private readonly IUpsellFlow _upsellFlow;
        private readonly ILicenseServiceClient _licenseService;
        private readonly IMessageBox _messageBox;
        private readonly ITelemetry _telemetry;
        private readonly ISmartScanTrialOfferDialog _offerDialog;
        private readonly ISpotlightInstallationDate _installationDate;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;

        public SmartScanTrialOffer(IUpsellFlow upsellFlow, ILicenseServiceClient licenseService, IMessageBox messageBox, ITelemetry telemetry, ISmartScanTrialOfferDialog offerDialog, ISpotlightInstallationDate spotlightInstallationDate, IReadOnlyProductFeatureSet productFeatureSet)
        {
            _upsellFlow = upsellFlow;
            _licenseService = licenseService;
            _messageBox = messageBox;
            _telemetry = telemetry;
            _offerDialog = offerDialog;
            _installationDate = spotlightInstallationDate;
            _productFeatureSet = productFeatureSet;
        }

        /// <summary>
        /// The source is not consulted. The offer requires an installation older than the new-user
        /// window and a license that isn't pro.
        /// </summary>
        public bool IsSupported(TrialOfferSource source)
        {
            var isNewUser = IsNewUser();
            var isFree = IsFree();
            var result = !isNewUser && isFree;
            _logger.Debug("Is new user: {IsNewUser}, Is free: {IsFree} => {IsSupported}", isNewUser, isFree, result);

            return result;
        }

        public async Task<TrialOfferResult> ShowTrialOfferAsync(TrialOfferSource source)
        {
            // Any source other than PartialFix is reported as "results" in the popup name.
            var sourceStr = source == TrialOfferSource.PartialFix ? "partial_fix" : "results";
            _telemetry.CreateEvent(TelemetryEvent.ShowPopup.GetDescription())
                .WithProperty(TelemetryProperties.Popup($"smart_scan_trial_offer_{sourceStr}"))
                .Send();

            // ConfigureAwait(true) resumes on the captured context, so the upsell flow starts from
            // the caller's context.
            var doUpsell = await ShowDialogAsync(source).ConfigureAwait(true);
            if (!doUpsell)
            {
                _logger.Debug("Skipping trial offer");
                return TrialOfferResult.TrialSkipped;
            }

            _logger.Debug("Starting trial upsell");
            var upsellResult = await _upsellFlow.RunAsync(UrlSource.SmartScan).ConfigureAwait(true);
            _logger.Debug("Trial upsell done: {Result}", upsellResult);
            return ToTrialOfferResult(upsellResult);
        }

        private Task<bool> ShowDialogAsync(TrialOfferSource source)
        {
            if (!CanShowDialog())
            {
                _logger.Debug("Skipping dialog");
                // With the dialog feature off, the answer counts as yes and the upsell flow starts
                // straight away.
                return Task.FromResult(true);
            }

            // Turns the callback-based message box into a Task. The task completes when the dialog
            // closes and is true only for a Yes result.
            var tcs = new TaskCompletionSource<bool>();
            _logger.Debug("Showing dialog");
            _messageBox.Show(_offerDialog.CreateViewModel(source), args =>
            {
                tcs.SetResult(args.Result == ModalDialogResult.Yes);
            });

            return tcs.Task;
        }

        private TrialOfferResult ToTrialOfferResult(PurchaseFlowResult purchaseFlowResult)
        {
            if (purchaseFlowResult == PurchaseFlowResult.LicenseUpdated)
            {
                return TrialOfferResult.TrialEnabled;
            }

            // An upsell result other than a license update counts as cancelled when the user
            // confirmed the dialog, and as skipped when no dialog was shown.
            return CanShowDialog() ? TrialOfferResult.TrialCancelled : TrialOfferResult.TrialSkipped;
        }

        private bool IsNewUser()
        {
            // A missing installation date counts as zero elapsed time, so the user is treated as
            // new. TimeSpan.Days counts whole days: 30 days and 23 hours still counts as new,
            // while 31 days does not.
            return _installationDate.ElapsedTime.ValueOr(TimeSpan.Zero).Days <= 30;
        }

        private bool IsFree()
        {
            var mainLicense = _licenseService.GetMainLicense();
            return !mainLicense.License.IsPro();
        }
        
        private bool CanShowDialog()
        {
            return _productFeatureSet.Contains("SmartScanResolveTrialFlowPopup") == true;
        }
    }
}
