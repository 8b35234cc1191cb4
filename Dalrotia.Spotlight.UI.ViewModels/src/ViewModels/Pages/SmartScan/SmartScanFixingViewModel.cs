/*
 * Runs the fixing step of a smart scan as a page inside SmartScanViewModel. When the page is
 * shown, it asks the scanner service to resolve the chosen issue types, minus the excluded issue
 * details, and subscribes to the service's progress and finish events. Progress events are
 * averaged and capped by the time elapsed against a five-second minimum, then shown in the view
 * and sent to the taskbar tile. On finish, the handlers are detached, the shared fixing result is
 * updated, telemetry is sent and the host switches to the done page; _resolveRunning stops a
 * second start while one is in flight.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using DryIoc;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [ExportEx, Navigation(typeof(SmartScanViewModel))]
    public class SmartScanFixingViewModel : ViewModel
    {
        #region Constructors

        /// <summary>
        /// Only stores the dependencies; OnShowView later skips the start when the scanner service
        /// or the scan result is null.
        /// </summary>
        public SmartScanFixingViewModel(ISmartScannerServiceClient scannerService,
            ISmartScanResult smartScanResult, ISmartFixingResult smartFixingResult,
            ILicenseServiceClient licenseServiceClient, INavigationService navigationService,
            IViewResolver viewResolver, IProcessAccess processAccess)
        {
            _scannerService = scannerService;
            _smartScanResult = smartScanResult;
            _smartFixingResult = smartFixingResult;
            _licenseServiceClient = licenseServiceClient;
            _navigationService = navigationService;
            _viewResolver = viewResolver;
            _processAccess = processAccess;
        }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Set to true by the finish handler only after the fixing result is updated and the
        /// minimum time has passed; OnShowView resets it.
        /// </summary>
        public bool Finished
        {
            get
            {
                return _finished;
            }
            set
            {
                _finished = value;
                RaisePropertyChanged(nameof(Finished));
            }
        }

        /// <summary>
        /// Every assignment first sends the value to the taskbar tile as a fraction (45 becomes
        /// 0.45) keyed to SmartScanViewModel's view, then raises ProgressTitle as well, because
        /// that title is built from Progress.
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                //send to taskbar
                Messenger.Default.Send(new TileProgressMessage() {Progress = value / 100.0D, Cancelled = false, ProxyViewKey = _viewResolver.GetViewKey<SmartScanViewModel>()});
                _progress = value;
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(ProgressTitle));
            }
        }

        public string ProgressTitle
        {
            get { return string.Format(Translation.Translate("SmartscanFixingTitle"), Progress); }
        }

        public string ProgressDescription
        {
            get { return _progressDescription; }
            set
            {
                _progressDescription = value;
                RaisePropertyChanged(nameof(ProgressDescription));
            }
        }

        #endregion Public

        #endregion Properties

        #region Methods

        #region Public

        [SuppressMessage("ReSharper", "ImplicitlyCapturedClosure")]
        public override void OnShowView(object previousViewModel)
        {
            // Guards against starting a second resolve while one is running; the flag is cleared
            // only on a failed start or after the done page is set.
            if (!_resolveRunning && _scannerService != null && _smartScanResult != null)
            {
                Progress = 0;
                Finished = false;
                _resolveRunning = true;
                // The start time drives both the time cap in the progress handler and the
                // minimum-duration wait in the finish handler.
                _startTime = DateTime.Now;

                // Drops results from any earlier run before the shared fixing result is filled
                // again by the finish handler.
                _smartFixingResult.Clear();
                _smartFixingResult.UsedLicense = _licenseServiceClient.GetMainLicense()?.License;

                // Handlers are attached before StartResolve so that events raised early in the
                // resolve are not missed.
                _scannerService.ResolveProgressChanged += ScannerServiceOnResolveProgressChanged;
                _scannerService.ResolveFinished += ScannerServiceOnResolveFinished;

                Logger.Debug("Smart scan start resolving...");
                Logger.Debug("Issues to resolve: {Issues}", string.Join(", ", _smartScanResult.IssueTypesToResolve));
                Logger.Debug("Issues to exclude: {Issues}", string.Join(", ", _smartScanResult.IssuesToExclude));

                int sessionId;
                // Reads the session id of this process and disposes the process object right away;
                // the id goes to the service with the request.
                using (var currentProcess = _processAccess.GetCurrentProcess())
                {
                    sessionId = currentProcess.SessionId;
                }
                var response = _scannerService.StartResolve(new SmartScannerStartResolveArgs
                {
                    SessionId = sessionId,
                    IssueTypes = _smartScanResult.IssueTypesToResolve.ToList(),
                    IssueDetailIdToExclude = _smartScanResult.IssuesToExclude.ToList()
                });

                // On a failed start, no ResolveFinished is expected, so _resolveRunning is reset
                // and the handlers are detached here.
                if (response.Response != EResponse.Success)
                {
                    Logger.Error("SmartScannerServiceClient.StartResolve returned: {Response}", response.Response);
                    _scannerService.ResolveProgressChanged -= ScannerServiceOnResolveProgressChanged;
                    _scannerService.ResolveFinished -= ScannerServiceOnResolveFinished;
                    _resolveRunning = false;

                    Progress = 100;
                    _navigationService.NavigateToDashboard();
                }
            }

            // The base call runs whether or not a resolve was started.
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Waits in this handler block the thread that raised the event; the final page switch goes
        /// through the UI dispatcher.
        /// </summary>
        private void ScannerServiceOnResolveFinished(object sender, SmartScannerResolveFinishedArgs e)
        {
            Logger.Debug("Smart scan finished resolving");

            // Detaching first keeps any late progress event from overwriting the final progress.
            _scannerService.ResolveProgressChanged -= ScannerServiceOnResolveProgressChanged;
            _scannerService.ResolveFinished -= ScannerServiceOnResolveFinished;

            // An error result is only logged; if both item lists are present they are still stored
            // and reported below.
            if (e != null && e.OperationResult == OperationResult.Error)
            {
                Logger.Error("ScannerServiceOnResolveFinished OperationResult is {OperationResult} ({ErrorMessages})", e.OperationResult, e.ErrorMessages);
            }

            // If the args or either list is missing, the update, telemetry and Finished are
            // skipped, but the code below still moves to the done page.
            if (e == null || e.ResolvedItems == null || e.UnresolvedItems == null)
            {
                Logger.Error("ScannerServiceOnResolveFinished ResolvedItems is {ResolvedItems} and UnresolvedItems is {UnresolvedItems}", e?.ResolvedItems, e?.UnresolvedItems);
            }
            else
            {
                Logger.Debug("Resolved issues: {Issues}", string.Join(", ", e.ResolvedItems.Select(a => $"{a.IssueType}: {a.Value}")));
                Logger.Debug("Unresolved issues: {Issues}", string.Join(", ", e.UnresolvedItems.Select(a => $"{a.IssueType}: {a.Value}")));

                _smartFixingResult.Update(e.ResolvedItems, e.UnresolvedItems, e.RestartRequired);

                // Pads short runs to the minimum time: if the resolve ends after 2 s, this loop
                // ticks every 100 ms, and at 3 s elapsed Progress is 3 / 5 × 100 = 60, until it
                // reaches 100.
                while (DateTime.Now < _startTime + _minFixingTime)
                {
                    Thread.Sleep(100);
                    Progress = (int)Math.Min(100, (DateTime.Now - _startTime).TotalSeconds / _minFixingTime.TotalSeconds * 100);
                }

                // FixTime is measured after the padding wait, so it is at least the minimum fixing
                // time.
                TelemetryService.SmartScanIssuesFixed(new TelemetrySmartScanFixedIssuesArgs
                {
                    RestartRequired = e.RestartRequired,
                    Result = e.OperationResult,
                    Statistics = TelemetryHelper.GetScanStatistics(e.ResolvedItems),
                    FixTime = DateTime.Now - _startTime
                });

                Finished = true;

                // wait a tiny bit before navigating, so the user is able to see 100%
                Thread.Sleep(1200);
            }

            try
            {
                // Clearing _resolveRunning only here, on the UI thread, means the page cannot
                // start a new resolve until the done page has been set.
                UiThreadDispatcher.Invoke(() =>
                {
                    Progress = 100;
                    ViewModel.GetViewModel<SmartScanViewModel>().SetActivePage<SmartScanDoneViewModel>();
                    _resolveRunning = false;
                });
            }
            catch (TaskCanceledException)
            {
                // when app gets closed we might end up in this state
            }
        }

        /// <summary>
        /// Maps the per-entry progress from the service onto the bar and a text listing the work
        /// still in progress.
        /// </summary>
        private void ScannerServiceOnResolveProgressChanged(object sender, SmartScannerResolveProgressArgs e)
        {
            if (e == null || e.Progress == null)
            {
                Logger.Error("ScannerServiceOnResolveProgressChanged Progress is {Progress}", e?.Progress);
                return;
            }

            try
            {
                UiThreadDispatcher.Invoke(() =>
                {
                    // Averages the entry percents: for two entries at 100 and 40, the result is
                    // 70.
                    double progress = Math.Min(100, e.Progress.Sum(p => p.Value.Percent) / e.Progress.Count); // general resolving progress, might be already 100%
                    // The time-based ceiling: 2 s after the start it is 2 / 5 × 100 = 40, so an
                    // average of 70 is shown as 40.
                    int maxProgress = (int) ((DateTime.Now - _startTime).TotalSeconds / _minFixingTime.TotalSeconds * 100);

                    progress = Math.Min(progress, maxProgress); // limiting the progress so it matches the time elapsed, thus constant progress even if there are large delays in issue processing
                    Progress = (int) progress;
                    StringBuilder builder = new StringBuilder();
                    foreach (var keyValuePair in e.Progress)
                    {
                        // Lists only entries that have a localisation id and are not at 100; the
                        // int cast truncates, so 99.9 still counts as unfinished.
                        if (!string.IsNullOrEmpty(keyValuePair.Value.InfoLocId) && (int)keyValuePair.Value.Percent != 100)
                        {
                            // Each unfinished entry adds one line, its translated template filled
                            // with InfoParameter.
                            builder.AppendLine(string.Format(UI.Resources.TranslationManager.Instance.Translate(keyValuePair.Value.InfoLocId), keyValuePair.Value.InfoParameter));
                        }
                    }

                    ProgressDescription = builder.ToString();
                });
            }
            catch (TaskCanceledException)
            {
                // when app gets closed we might end up in this state
            }
        }

        #endregion Public

        #endregion Methods

        #region Fields

        private readonly ISmartScannerServiceClient _scannerService;
        private readonly ISmartScanResult _smartScanResult;
        private readonly ISmartFixingResult _smartFixingResult;
        private readonly ILicenseServiceClient _licenseServiceClient;
        private readonly INavigationService _navigationService;
        private readonly IViewResolver _viewResolver;
        private readonly IProcessAccess _processAccess;

        private bool _finished;
        private int _progress;
        private string _progressDescription;
        /// <summary>
        /// True from a successful start until the done page is set on the UI thread.
        /// </summary>
        private bool _resolveRunning;
        private DateTime _startTime;
        /// <summary>
        /// Minimum time the fixing page is shown; it also sets how fast the time cap on progress
        /// rises.
        /// </summary>
        private readonly TimeSpan _minFixingTime = TimeSpan.FromSeconds(5);
        #endregion Fields
    }
}
