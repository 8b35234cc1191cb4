/*
 * Backs the page shown when the Lansazo smart scan has finished applying its results. Each time
 * the view is shown it rebuilds the entry list from the shared scan context, stores the finish
 * time in user settings and asks the context to clear background scanner results. Closing runs a
 * chain: an optional trial offer, then an optional feedback flow, then a restart prompt if the
 * context reports a reboot is required, and finally the dashboard. The subtitle and telemetry
 * names depend on whether the license counts as paid at the moment they are read.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using System.Reactive.Linq;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DynamicData.Binding;
using DynamicData.Kernel;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public class LansazoSmartScanFixedViewModel : ViewModel
    {
        private readonly Core.Ui.Navigation.INavigationService _navigationService;
        private readonly ISmartScanTrialOffer _trialOffer;
        private readonly IFeedbackFlow _feedbackFlow;
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;
        private readonly IMessageBox _messageBox;
        private readonly ILansazoSmartScanContext _lansazoSmartScanContext;
        private readonly ICurrentUserSettings _userSettings;

        /// <summary>
        /// Declared as ObservableCollection but created as ObservableCollectionExtended; OnShowView
        /// refills this same instance, so bindings never need a new collection.
        /// </summary>
        public ObservableCollection<FixResultEntryViewModel> Entries { get; } = new ObservableCollectionExtended<FixResultEntryViewModel>();

        public LansazoSmartScanFixedViewModel(Core.Ui.Navigation.INavigationService navigationService,
            ISmartScanTrialOffer trialOffer,
            IFeedbackFlow feedbackFlow,
            IAppCommandsDispatcher appCommandsDispatcher,
            IMessageBox messageBox,
            ILansazoSmartScanContext lansazoSmartScanContext,
            ICurrentUserSettings userSettings)
        {
            _navigationService = navigationService;
            _trialOffer = trialOffer;
            _feedbackFlow = feedbackFlow;
            _appCommandsDispatcher = appCommandsDispatcher;
            _messageBox = messageBox;
            _lansazoSmartScanContext = lansazoSmartScanContext;
            _userSettings = userSettings;

            LanguageDependentProperties.AddRange(new[]
            {
                nameof(Subtitle)
            });

            CloseCmd = new AsyncCommand(Close);
        }

        public ICommand CloseCmd { get; }

        public string Subtitle =>
            Translation.Translate(_lansazoSmartScanContext.IsPaidLicenseFlow()
                ? "LansazoSmartScanFixedSubtitle"
                : "LansazoSmartScanPartialFixedSubtitle");

        public override void OnShowView(object previousViewModel)
        {
            Entries.Clear();
            // Rebuilt on every show, so the list matches the current license: free-scan results
            // plus either the advanced ones or a single unavailable placeholder.
            Entries.AddRange(_lansazoSmartScanContext.GetFixResultEntries());

            // Written in UTC under the SmartCloudScan section with the key FinishedTime.
            _userSettings.Write(SettingsSections.SmartCloudScan, "FinishedTime", DateTime.UtcNow);
            // Background scanner results are cleared only after the entries above have been read.
            _lansazoSmartScanContext.ClearFindings();

            base.OnShowView(previousViewModel);
        }

        private async Task Close()
        {
            TelemetryService.ButtonClick(_lansazoSmartScanContext.IsPaidLicenseFlow()
                ? "lansazo_smart_scan_fixed_close"
                : "lansazo_smart_scan_partialfixed_close");

            // Any trial-offer result other than Declined ends the close here, so neither the
            // feedback prompt nor the navigation follows.
            if (_trialOffer.IsSupported(TrialOfferSource.PartialFix))
            {
                if (await _trialOffer.ShowTrialOfferAsync(TrialOfferSource.PartialFix) != TrialOfferResult.Declined)
                {
                    return;
                }
            }

            if (_feedbackFlow.IsDueToAskForFeedback)
            {
                // The feedback command is dispatched by name, with the SmartScan source passed as
                // text.
                await _appCommandsDispatcher.DispatchAsync("ShowFeedbackCommand", FeedbackSource.SmartScan.ToString());

                //Wait until feedback flow is closed
                _feedbackFlow.State.Where(f => f == FeedbackFlowState.Inactive).Take(1).Subscribe(_ => NavigateToDashboard());
                // Navigation is left to the subscription, which runs once on the first Inactive
                // state because of Take(1); returning here keeps it from also running below.
                return;
            }

            NavigateToDashboard();
        }


        private void NavigateToDashboard()
        {
            // A pending reboot diverts to the restart prompt, and its callback decides whether the
            // dashboard is reached.
            if (_lansazoSmartScanContext.IsRebootRequired())
            {
                _messageBox.Show(MessageBoxDialog.RestartAfterSmartScan, OnRestartConfirmed);
                return;
            }

            _navigationService.NavigateToDashboard();
        }

        private void OnRestartConfirmed(ModalDialogResultEventArgs args)
        {
            // Any result other than Yes or No matches no case, so nothing is logged and no
            // navigation happens.
            switch (args.Result)
            {
                // Reboot later: the click is logged and the user goes to the dashboard.
                case ModalDialogResult.No:
                    TelemetryService.ButtonClick("lansazo_smart_scan_reboot_later");
                    _navigationService.NavigateToDashboard();
                    break;

                // Reboot now: only the click is logged here, and this method does not navigate.
                case ModalDialogResult.Yes:
                    TelemetryService.ButtonClick("lansazo_smart_scan_reboot_now");
                    break;
            }
        }
    }
}
