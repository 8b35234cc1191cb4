/*
 * Drives the status banner on the antivirus scanner intro page. UpdateStatusBar takes one snapshot
 * of the scan queue, rates each session with a ScanRelevanceLevel and shows the highest one. With
 * an empty queue it shows a run-a-full-scan prompt if one is required, and otherwise hides the
 * banner. The banner is recomputed in full at construction and whenever the full-scan-required
 * feed, the scan queue or the UI language changes. Each update rebuilds the button and link
 * commands and stores the telemetry name that ShowScans later reports, so clicks act on the state
 * of the last update.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using System;
using System.Linq;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    public sealed class ScannerIntroStatusBar : DisposableViewModel
    {
        /// <summary>
        /// Levels are ranked by numeric value: UpdateStatusBar orders them descending and keeps the
        /// first, so reordering these members changes which session wins. With one running scan
        /// (Info, 1) and one failed scan (Error, 3), the banner shows Error.
        /// </summary>
        private enum ScanRelevanceLevel
        {
            None = 0,
            Info,
            Warning,
            Error,
            RestartRequired,
        }

        private readonly IScanQueue _scanQueue;
        private readonly IScanInformation _scanInformation;
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly ITranslationManager _translation;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly IMessageBox _messageBox;

        private DelegateCommand _infoBannerButtonCommand;
        private DelegateCommand _infoBannerLinkCommand;
        /// <summary>
        /// Telemetry name for the show-scans button. UpdateShowScansButtonName writes it during
        /// each update, and ShowScans sends it when the button is clicked.
        /// </summary>
        private string _showScansBtnName;
        private string _infoBannerSubMessage;
        private string _infoBannerMessage;
        private bool _statusBarVisible;
        private string _infoBannerLinkText;
        private string _infoBannerButtonText;
        private StatusBarStyle _statusBarStyle;
        public ScannerIntroStatusBar(
            IScanQueue scanQueue,
            IScanInformation scanInformation,
            IScannerProxyViewModel scannerProxy,
            ITranslationManager translation,
            ITelemetryServiceClient telemetryService,
            IMessageBox messageBox)
        {
            _scanQueue = scanQueue;
            _scanInformation = scanInformation;
            _scannerProxyViewModel = scannerProxy;
            _translation = translation;
            _telemetryService = telemetryService;
            _messageBox = messageBox;

            // Runs once before subscribing, so the bindable properties hold a valid state from the
            // start rather than waiting for the first feed value.
            UpdateStatusBar();

            // Each feed ignores its payload and triggers a full recompute; the subscriptions are
            // handed to AddAnchors.
            AddAnchors(
                _scanInformation.IsFullScanRequiredFeed.Subscribe(x => UpdateStatusBar()),
                _scanQueue.Changed.Subscribe(x => UpdateStatusBar()),
                _translation.LanguageChangeFeed.Subscribe(x => UpdateStatusBar()));
        }

        public DelegateCommand InfoBannerButtonCommand
        {
            get => _infoBannerButtonCommand;
            set => SetProperty(ref _infoBannerButtonCommand, value);
        }

        public DelegateCommand InfoBannerLinkCommand
        {
            get => _infoBannerLinkCommand;
            set => SetProperty(ref _infoBannerLinkCommand, value);
        }

        public StatusBarStyle StatusBarStyle
        {
            get => _statusBarStyle;
            set => SetProperty(ref _statusBarStyle, value);
        }
        public bool StatusBarVisible
        {
            get => _statusBarVisible;
            set => SetProperty(ref _statusBarVisible, value);
        }

        public string InfoBannerMessage
        {
            get => _infoBannerMessage;
            set => SetProperty(ref _infoBannerMessage, value);
        }

        public string InfoBannerSubMessage
        {
            get => _infoBannerSubMessage;
            set => SetProperty(ref _infoBannerSubMessage, value);
        }

        public string InfoBannerLinkText
        {
            get => _infoBannerLinkText;
            set => SetProperty(ref _infoBannerLinkText, value);
        }

        public string InfoBannerButtonText
        {
            get => _infoBannerButtonText;
            set => SetProperty(ref _infoBannerButtonText, value);
        }

        private void UpdateStatusBar()
        {
            // Read once, so the relevance levels and the count passed on come from the same set of
            // sessions.
            var scans = _scanQueue.ScanSessionsSnapshot;
            // FirstOrNone yields none only for an empty snapshot. Any session, even a finished
            // clean one rated None, produces a value, so the full-scan prompt appears only when
            // the queue is empty.
            scans.Select(x => GetScanRelevance(x)).OrderByDescending(x => x).FirstOrNone().Match(
                some: some =>
                {
                    ShowScanOverviewStatus(some, scans.Count);
                },
                none: () =>
                {
                    if (_scanInformation.IsFullScanRequired())
                    {
                        ShowFullScanRequiredState();
                        return;
                    }

                    // The queue is empty and no full scan is required, so the banner is hidden and
                    // its style reset.
                    StatusBarVisible = false;
                    StatusBarStyle = StatusBarStyle.Default;
                });
        }

        private void ShowScanOverviewStatus(ScanRelevanceLevel level, int scanCount)
        {
            // Visibility is set unconditionally because this runs only when at least one session
            // exists; the helpers below each set separate properties from the same level.
            StatusBarVisible = true;

            UpdateStatusBarButton(level);
            UpdateStatusBarLink(level);
            UpdateStatusBarStyle(level);
            UpdateStatusBarTitle(level, scanCount);
            UpdateStatusBarSubTitle(level, scanCount);
            UpdateShowScansButtonName(level);
        }

        private void UpdateStatusBarButton(ScanRelevanceLevel level)
        {
            // Restart-required sessions turn the main button into the restart dialog; every other
            // level opens the scan list.
            if (level == ScanRelevanceLevel.RestartRequired)
            {
                InfoBannerButtonCommand = new DelegateCommand(this.Restart);
                InfoBannerButtonText = _translation.Translate("AvScansIntroRestartBtn");
            }
            else
            {
                InfoBannerButtonCommand = new DelegateCommand(this.ShowScans);
                InfoBannerButtonText = _translation.Translate("AvScanIntroShow");
            }
        }

        private void UpdateStatusBarLink(ScanRelevanceLevel level)
        {
            // Only the restart state offers a link, which opens the results of the session that
            // needs the restart; other levels get a null link command.
            if (level == ScanRelevanceLevel.RestartRequired)
            {
                InfoBannerLinkText = _translation.Translate("AvScansIntroRestartRequiredScanResultsLink");
                InfoBannerLinkCommand = new DelegateCommand(this.ShowScanResults);
            }
            else
            {
                InfoBannerLinkCommand = null;
            }
        }

        private void UpdateStatusBarStyle(ScanRelevanceLevel level)
        {
            // Info and None both fall to NeutralDelight, while Error and RestartRequired share the
            // negative style.
            switch (level)
            {
                case ScanRelevanceLevel.Warning:
                    StatusBarStyle = StatusBarStyle.Warning;
                    break;

                case ScanRelevanceLevel.Error:
                case ScanRelevanceLevel.RestartRequired:
                    StatusBarStyle = StatusBarStyle.Negative;
                    break;

                default:
                    StatusBarStyle = StatusBarStyle.NeutralDelight;
                    break;
            }
        }

        private void UpdateStatusBarTitle(ScanRelevanceLevel level, int scanCount)
        {
            // For Info and None the title itself is the plural scan-count text, while Warning and
            // Error move that text to the subtitle. With three sessions, a count of 3 selects the
            // plural form for three.
            switch (level)
            {
                case ScanRelevanceLevel.Error:
                case ScanRelevanceLevel.Warning:
                    InfoBannerMessage = _translation.Translate("AvScansIntroScansRequiredAttention");
                    break;

                case ScanRelevanceLevel.RestartRequired:
                    InfoBannerMessage = _translation.Translate("AvScansIntroRestartYourDevice");
                    break;

                default:
                    InfoBannerMessage = _translation.TranslatePlural("AvScansIntroMoreScansInScanOverview", scanCount);
                    break;
            }
        }

        private void UpdateStatusBarSubTitle(ScanRelevanceLevel level, int scanCount)
        {
            // None leaves the subtitle empty because the title already carries the scan count.
            switch (level)
            {
                case ScanRelevanceLevel.RestartRequired:
                    InfoBannerSubMessage = _translation.Translate("AvScansIntroRestartToApplyFixes");
                    break;

                case ScanRelevanceLevel.Warning:
                case ScanRelevanceLevel.Error:
                    InfoBannerSubMessage = _translation.TranslatePlural("AvScansIntroMoreScansInScanOverview", scanCount);
                    break;

                case ScanRelevanceLevel.Info:
                    InfoBannerSubMessage = _translation.Translate("AvScanIntroQueueSubtext");
                    break;

                default:
                    InfoBannerSubMessage = string.Empty;
                    break;
            }
        }

        private void UpdateShowScansButtonName(ScanRelevanceLevel level)
        {
            // RestartRequired falls to the default empty name. At that level the button runs
            // Restart, which sends its own fixed telemetry name instead.
            switch (level)
            {
                case ScanRelevanceLevel.Error:
                    _showScansBtnName = "scan_overview_show_error";
                    break;

                case ScanRelevanceLevel.Warning:
                    _showScansBtnName = "scan_overview_show_warning";
                    break;

                case ScanRelevanceLevel.Info:
                    _showScansBtnName = "scan_overview_show_active";
                    break;

                case ScanRelevanceLevel.None:
                    _showScansBtnName = "scan_overview_show_finished";
                    break;

                default:
                    _showScansBtnName = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Checks run from most to least severe and the first match wins. A finished scan that
        /// needs a reboot and also found infections therefore rates RestartRequired, not Warning.
        /// Sessions of any other kind, such as a clean finished scan, rate None.
        /// </summary>
        private ScanRelevanceLevel GetScanRelevance(IScanSessionState scan)
        {
            if (IsRestartRequiredScanState(scan))
            {
                return ScanRelevanceLevel.RestartRequired;
            }

            if (IsErrorScanState(scan))
            {
                return ScanRelevanceLevel.Error;
            }

            if (IsWarningScanState(scan))
            {
                return ScanRelevanceLevel.Warning;
            }

            if (IsInfoScanState(scan))
            {
                return ScanRelevanceLevel.Info;
            }

            return ScanRelevanceLevel.None;
        }

        private bool IsRestartRequiredScanState(IScanSessionState scan)
        {
            // Only finished and canceled sessions carry a Result to inspect, and a canceled scan
            // can also request a reboot.
            if (scan is IFinishedScan finishedScan)
            {
                if (finishedScan.Result.IsRebootNeeded)
                {
                    return true;
                }
            }

            if (scan is ICanceledScan cancelledScan)
            {
                if (cancelledScan.Result.IsRebootNeeded)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsErrorScanState(IScanSessionState scan)
        {
            return scan is IFailedScan;
        }

        private bool IsWarningScanState(IScanSessionState scan)
        {
            if (scan is IFinishedScan finishedScan)
            {
                // Any infection count above zero, from either a completed or a canceled scan,
                // raises a warning.
                if (finishedScan.Result.Infected > 0)
                {
                    return true;
                }
            }

            if (scan is ICanceledScan cancelledScan)
            {
                if (cancelledScan.Result.Infected > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsInfoScanState(IScanSessionState scan)
        {
            // Sessions still in progress or waiting in the queue are informational.
            return scan is IRunningScan ||
                scan is IQueuedScan;
        }

        /// <summary>
        /// Shown only for an empty queue. Both commands are cleared because there is no session to
        /// open or restart, and the subtitle reports the time since the last full scan.
        /// </summary>
        private void ShowFullScanRequiredState()
        {
            StatusBarVisible = true;
            StatusBarStyle = StatusBarStyle.NeutralDelight;
            InfoBannerButtonCommand = null;
            InfoBannerLinkCommand = null;
            InfoBannerMessage = _translation.Translate("AVScannerTimeToRunScan");
            InfoBannerSubMessage = GetLastFullScanAgoMessage(_scanInformation.LastFullScanAgo);
        }

        private void ShowScans()
        {
            // Takes a fresh snapshot, so the target reflects the queue at click time rather than
            // at the last update.
            var scans = _scanQueue.ScanSessionsSnapshot;

            scans.OfType<IRunningScan>()
                .FirstOrNone()
                .Match(
                    some: some =>
                    {
                        // A running scan that is the only session opens its progress view
                        // directly. With other sessions present, or with none running, the
                        // active-scans list opens instead.
                        if (scans.Count == 1)
                        {
                            _scannerProxyViewModel.ShowScanProgress(some.Id);
                        }
                        else
                        {
                            _scannerProxyViewModel.ShowActiveScans();
                        }
                    },
                    none: () => _scannerProxyViewModel.ShowActiveScans());

            // Sent after navigating, using the name stored by the most recent update.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = _showScansBtnName });
        }

        private void Restart()
        {
            // Telemetry for the click and the popup is recorded before the dialog opens; the
            // dialog result is handled in OnRestartDialogClose.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "scan_overview_restart" });
            _telemetryService.ShowPopup(new TelemetryShowPopupArgs { Popup = "av_scan_overview_restart" });
            _messageBox.Show(MessageBoxDialog.RestartRequired, OnRestartDialogClose);
        }

        private void ShowScanResults()
        {
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "scan_overview_scan_results" });

            // Searches the current snapshot for the first session that needs a restart. If the
            // queue has changed and none is left, nothing opens, though the click telemetry has
            // already been sent.
            _scanQueue.ScanSessionsSnapshot
                .FirstOrNone(x => IsRestartRequiredScanState(x))
                .MatchSome(some =>
                {
                    _scannerProxyViewModel.ShowScanResults(some.Id);
                });
        }

        private void OnRestartDialogClose(ModalDialogResultEventArgs args)
        {
            // Only Ok and Cancel are recorded, and any other dialog result sends no popup
            // telemetry. This handler does nothing beyond telemetry.
            if (args.Result == ModalDialogResult.Ok)
            {
                _telemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs { Popup = "av_scan_overview_restart", ButtonName = "av_scan_restart" });
            }
            else if (args.Result == ModalDialogResult.Cancel)
            {
                _telemetryService.PopupButtonClick(new TelemetryPopupButtonClickArgs { Popup = "av_scan_overview_restart", ButtonName = "av_scan_restart_later" });
            }
        }

        private string GetLastFullScanAgoMessage(Maybe<TimeSpan> elapsedSinceFullScan)
        {
            return elapsedSinceFullScan.Match<string>(
                            some: some =>
                            {
                                string agoInLanguage;

                                // Picks the largest unit the span fits under: under a minute uses
                                // seconds, under an hour minutes, under a day hours, and anything
                                // longer days. Seconds are truncated by the cast, while the other
                                // units are rounded by Convert.ToInt32 to the nearest value, with
                                // ties going to the even number. A 90-minute span has TotalHours
                                // 1.5, so it reads as 2 hours; 59.6 minutes reads as 60 minutes.
                                if (some.TotalMinutes < 1)
                                {
                                    agoInLanguage = _translation.TranslatePlural("TimeSpanSecondMore", (long)some.TotalSeconds);
                                }
                                else if (some.TotalHours < 1)
                                {
                                    agoInLanguage = _translation.TranslatePlural("TimeSpanMinuteMore", System.Convert.ToInt32(some.TotalMinutes));
                                }
                                else if (some.TotalDays < 1)
                                {
                                    agoInLanguage = _translation.TranslatePlural("TimeSpanHourMore", System.Convert.ToInt32(some.TotalHours));
                                }
                                else
                                {
                                    agoInLanguage = _translation.TranslatePlural("TimeSpanDayMore", System.Convert.ToInt32(some.TotalDays));
                                }

                                return _translation.TranslateFormat("AVScannerFullScanAgo", agoInLanguage);
                            },
                            none: () => _translation.Translate("AVScannerNoFullScan"));
        }
    }
}
