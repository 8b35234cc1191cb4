/*
 * Runs a malware scan and a follow-up repair, either by launching an external antivirus executable
 * or by simulating both, and reports progress and results only through events. StartScan and
 * StartResolve each hand their work to a background task and return at once. A scan clears the
 * shared issue storage and starts the scanner process. It then emits about one progress event per
 * second for up to a minute. When the process exits, the log for that run is parsed into the
 * storage before ScanFinished is raised. Resolve reads that same storage, marks entries resolved
 * and raises ResolveFinished with resolved and unresolved counts, so a scan has to come before a
 * resolve for it to report anything.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus
{
    /// <summary>
    /// Registered with DryIoc as an ILegacyScannerResolver; AppendNotKeyed adds it as a further
    /// unkeyed export of that interface. The instance holds the state of one scan and one resolve
    /// at a time in its fields.
    /// </summary>
    [ExportEx(typeof(ILegacyScannerResolver), IfAlreadyExported.AppendNotKeyed)]
    internal class ScannerResolver : ILegacyScannerResolver
    {
        #region Constants

        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerResolver>(Component.Plugin);

        #endregion

        #region Properties

        /// <summary>
        /// When true, each StartScan re-reads the three flags below from IScanUtils before choosing
        /// a real or simulated scan. When false, the values read by the constructor, or set from
        /// outside, are kept.
        /// </summary>
        public bool ReloadSettingsOnScan { get; set; } = true;
        public bool IsAvScanInstalled { get; set; }
        public bool IsResolverEnabled { get; set; }
        public bool IsDummyScanEnabled { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Both limits are 60 and serve as the pass counts of the progress loops, which wait one
        /// second per pass, so progress events stop after about a minute even if the process is
        /// still running.
        /// </summary>
        private readonly double _scanDuration = TimeSpan.FromMinutes(1).TotalSeconds;
        private readonly double _resolveDuration = TimeSpan.FromMinutes(1).TotalSeconds;
        private readonly IssueStorage _issueStorage;
        private readonly IScanUtils _scanUtils;
        private readonly ScanProfile _scanProfile;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;
        /// <summary>
        /// A fresh 32-digit hex id per run (Guid format "N"), passed to the scanner as /JOBNAME
        /// and, for scans, also to ScanLogParser.
        /// </summary>
        private string _scanId;
        private string _resolveId;
        /// <summary>
        /// Set by the progress loops and cleared by the Exited handlers on another thread; the
        /// loops poll these flags once per second to stop early.
        /// </summary>
        private bool _scanIsRunning;
        private bool _resolveIsRunning;
        /// <summary>
        /// Kept so AbortPreviousScan can detach the Exited handlers from a process started by an
        /// earlier call.
        /// </summary>
        private Process _currentScanProcess;
        private Process _currentRepairProcess;
        #endregion

        #region Events

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        #endregion

        #region Native methods declaration

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool PulseEvent(IntPtr hEvent);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// LoadSettings runs here so the flags hold values before the first scan, even if
        /// ReloadSettingsOnScan is later turned off.
        /// </summary>
        public ScannerResolver(IssueStorage issueStorage, IScanUtils scanUtils, ScanProfile scanProfile, IResolverLoggerFactory resolverLoggerFactory)
        {
            _issueStorage = issueStorage;
            _scanUtils = scanUtils;
            _scanProfile = scanProfile;
            _resolverLoggerFactory = resolverLoggerFactory;

            LoadSettings();
        }

        #endregion

        #region Public methods

        public IEnumerable<IssueType> SupportedIssueTypes
        {
            get { yield return IssueType.Malware; }
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        /// <summary>
        /// For Malware this returns the storage itself, so callers enumerate the live collection
        /// that scans and resolves change; any other type yields an empty sequence.
        /// </summary>
        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            return issueType == IssueType.Malware ? _issueStorage : Enumerable.Empty<MalwareIssueDetail>();
        }

        /// <summary>
        /// Returns as soon as the work is queued, and sessionId and scanContext are not read. The
        /// real scanner runs only when it is installed and the dummy flag is off. Otherwise the
        /// simulated path runs, and that path fails the scan when the dummy flag is also off.
        /// </summary>
        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // Detaching the old handlers before clearing storage keeps a late exit of an earlier
            // scanner or repair process from writing into or reporting on this new run.
            AbortPreviousScan();

            _issueStorage.Clear();

            if (ReloadSettingsOnScan)
            {
                _logger.Verbose("Reloading settings");
                LoadSettings();
            }

            Task.Run(async () =>
            {
                try
                {
                    if (IsAvScanInstalled && !IsDummyScanEnabled)
                        await RunScanAsync(cancellationToken);
                    else
                        await RunDummyScanAsync(cancellationToken);
                }
                catch (Exception ex)
                {
                    // Any exception from starting the process or from the simulation ends the scan
                    // as Failure, with the number of issues stored so far, so listeners still get
                    // a ScanFinished.
                    InvokeScanFinished(OperationResult.Failure, (ulong)_issueStorage.Count, $"Malware scan failed: {ex.Message}", Severity.Error);
                }
            });
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        /// <summary>
        /// itemsToExclude and sessionId are not read, so every stored issue is processed. With an
        /// empty storage, a Success with both counts zero is raised at once and nothing is started.
        /// </summary>
        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            Task.Run(() =>
            {
                if (_issueStorage.Count > 0)
                {
                    if (IsResolverEnabled)
                    {
                        try
                        {
                            // Runs synchronously despite its name: it starts the repair process,
                            // then blocks this worker thread with one-second sleeps for up to a
                            // minute while raising progress. ResolveFinished for this path comes
                            // later from RepairExited.
                            StartRepairAsync();
                        }
                        catch (Exception ex)
                        {
                            // A failure to start the repair still raises ResolveFinished, so the
                            // caller is not left waiting.
                            _logger.Error(ex, "AV scan in repair mode failed");
                            _resolveIsRunning = false;
                            var failedResolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State == State.Resolved), Severity.Error) };
                            var failedUnresolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State != State.Resolved), Severity.Error) };
                            ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Failure, failedResolvedFindings, failedUnresolvedFindings, false));
                        }
                    }
                    else
                        StartDummyRepairAsync();
                }
                else
                {
                    // Only reached with an empty storage, so both counts are 0.
                    var unresolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State != State.Resolved), Severity.Error) };
                    var resolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State == State.Resolved), Severity.Error) };
                    ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Success, resolvedFindings, unresolvedFindings, false));
                }
            });
        }

        #endregion

        #region Private methods

        private void LoadSettings()
        {
            IsAvScanInstalled = _scanUtils.IsAvScanInstalled();
            IsResolverEnabled = _scanUtils.IsResolverEnabled();
            IsDummyScanEnabled = _scanUtils.IsDummyScanEnabled();

            _logger.Information("IsAvScanInstalled: {IsAvScanInstalled}", IsAvScanInstalled);
            _logger.Information("IsResolverEnabled: {IsResolverEnabled}", IsResolverEnabled);
            _logger.Information("IsDummyScanEnabled: {IsDummyScanEnabled}", IsDummyScanEnabled);
        }

        /// <summary>
        /// Only unsubscribes and forgets the processes; it does not stop them. Each field is copied
        /// to a local first because an Exited handler may set it to null at the same time.
        /// </summary>
        private void AbortPreviousScan()
        {
            var currentScanProcess = _currentScanProcess;
            if (currentScanProcess != null) currentScanProcess.Exited -= ScanExited;
            _currentScanProcess = null;

            var currentRepairProcess = _currentRepairProcess;
            if (currentRepairProcess != null) currentRepairProcess.Exited -= RepairExited;
            _currentRepairProcess = null;
        }

        #region Scan

        /// <summary>
        /// ScanFinished is raised by ScanExited, not by this loop, so running through all 60 passes
        /// without a process exit raises no result event from here.
        /// </summary>
        private async Task RunScanAsync(CancellationToken cancellationToken)
        {
            _logger.Information("Start av scan");

            _scanIsRunning = true;
            _scanId = Guid.NewGuid().ToString("N");

            // If Start returns false, ScanExited is called directly so the parser still runs and
            // ScanFinished is still raised.
            if (!StartScanProcess())
            {
                ScanExited(null, null);
                return;
            }

            var maxTimeout = _scanDuration;
            for (var i = 0; i < maxTimeout; i++)
            {
                if (!_scanIsRunning) break;

                if (cancellationToken.IsCancellationRequested)
                {
                    // Cancellation only signals the scanner, and the loop keeps polling. The
                    // Canceled result comes later, when the process exits and the parser reports
                    // the run as canceled. No progress is raised on passes where cancellation is
                    // requested.
                    CancelAvScan();
                }
                else
                {
                    // Example: at pass i = 30 of 60, progress is 30 / 60 * 100 = 50. The last pass
                    // reports about 98.3, never 100.
                    ScanProgressChanged?.Invoke(this, new ProgressEventArgs(i / maxTimeout * 100, "", "", ""));
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        private bool StartScanProcess()
        {
            var p = new Process();
            try
            {
                p.StartInfo.FileName = _scanUtils.GetAntivirusScanPath();
                // Scan and repair launch the same executable and differ only in the generated
                // profile passed as /CFG.
                p.StartInfo.Arguments = $"/CFG=\"{_scanProfile.GenerateScanProfile()}\" /GUIMODE=3 /EXITMODE=3 /USERTRIGGERED /JOBNAME=\"{_scanId}\"";
                p.EnableRaisingEvents = true;
                p.Exited += ScanExited;
                return p.Start();
            }
            finally
            {
                // Stored in finally so that, even if Start throws, AbortPreviousScan can later
                // detach the handler.
                _currentScanProcess = p;
            }
        }

        /// <summary>
        /// Also called directly with null arguments when the process did not start. Clearing
        /// _scanIsRunning first ends the progress loop on its next pass.
        /// </summary>
        private void ScanExited(object sender, EventArgs e)
        {
            _logger.Information("AV scan exited");
            _currentScanProcess = null;
            _scanIsRunning = false;

            try
            {
                var parser = new ScanLogParser(_scanId, _scanUtils);

                // A false result from StartParsing is reported as a Success with zero detections,
                // not as a failure.
                if (!parser.StartParsing())
                {
                    _logger.Warning("AV scan did not run / create logfile");
                    InvokeScanFinished(OperationResult.Success, 0);
                    return;
                }

                var countDetections = parser.CountDetections;
                var result = parser.Canceled ? OperationResult.Canceled : OperationResult.Success;
                // The count alone sets severity: InvokeScanFinished turns countDetections > 0 into
                // Error and 0 into Good.
                if (countDetections > 0)
                    foreach (var virusDetail in parser.GetVirusesDetails()) _issueStorage.Add(virusDetail);

                InvokeScanFinished(result, countDetections);
            }
            catch (Exception ex)
            {
                InvokeScanFinished(OperationResult.Failure, (ulong)_issueStorage.Count, $"Malware scan failed parsing result: {ex.Message}", Severity.Error);
            }
        }

        /// <summary>
        /// Reached when the scanner is missing or the dummy flag is set, and only the dummy flag
        /// leads to a simulation. The simulation copies entries from the mock storage into the real
        /// one, one every 10 ms.
        /// </summary>
        private async Task RunDummyScanAsync(CancellationToken cancellationToken)
        {
            if (!IsDummyScanEnabled)
            {
                _logger.Warning("Dummy av scan disabled or no av installed, skipping av scan");
                InvokeScanFinished(OperationResult.Failure, 0);
                return;
            }

            _logger.Information("Start dummy av scan");
            var operationResult = OperationResult.Success;
            var mockIssueStorage = IssueStorage.GetMockInstance();

            for (var i = 0; i < mockIssueStorage.Count; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    operationResult = OperationResult.Canceled;
                    break;
                }

                var issueDetail = mockIssueStorage.ElementAt(i);
                _issueStorage.Add(issueDetail);
                // With 4 mock entries, progress goes 0, 25, 50, 75. The cast to double avoids
                // integer division, which would report 0 on every step.
                ScanProgressChanged?.Invoke(this, new ProgressEventArgs(i / (double)mockIssueStorage.Count * 100, "", "", ""));

                await Task.Delay(TimeSpan.FromMilliseconds(10));
            }

            // The count covers only the entries copied before any cancellation, and severity is
            // set to Error even when that count is 0.
            InvokeScanFinished(operationResult, (ulong)_issueStorage.Count, null, Severity.Error);
        }
        #endregion

        #region Resolve

        private void StartRepairAsync()
        {
            _logger.Information("Start av scan in repair mode");

            _resolveIsRunning = true;
            _resolveId = Guid.NewGuid().ToString("N");

            StartRepairProcess();

            var maxTimeout = _resolveDuration;
            for (var i = 0; i < maxTimeout; i++)
            {
                // Cleared by RepairExited on the process exit thread.
                if (!_resolveIsRunning) break;

                // For i = 15 of 60 this reports 25.
                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(i * 100 / maxTimeout, "AV_CURING_VIRUSES", "", ""));
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }

        private void StartRepairProcess()
        {
            var p = new Process();
            p.StartInfo.FileName = _scanUtils.GetAntivirusScanPath();
            p.StartInfo.Arguments = $"/CFG=\"{_scanProfile.GenerateResolveProfile()}\" /GUIMODE=3 /EXITMODE=3 /USERTRIGGERED /JOBNAME=\"{_resolveId}\"";
            p.EnableRaisingEvents = true;
            p.Exited += RepairExited;
            p.Start();
            _currentRepairProcess = p;
        }

        /// <summary>
        /// Marks every stored issue resolved through FixIssue and writes each resolved one to a
        /// resolver log named "Antivirus". It then reports Success with the two counts, so the
        /// unresolved count here comes out as 0.
        /// </summary>
        private void RepairExited(object sender, EventArgs e)
        {
            _logger.Information("av scan in repair mode exited");

            _currentRepairProcess = null;
            _resolveIsRunning = false;

            using (var resolverLogger = _resolverLoggerFactory.CreateLogger("Antivirus", true))
            {
                for (var i = 0; i < _issueStorage.Count; i++)
                {
                    var issueDetail = _issueStorage.ElementAt(i);
                    FixIssue(issueDetail);

                    if (issueDetail.State == State.Resolved)
                        resolverLogger.ResolveAntivirus(issueDetail.ThreatCategory, issueDetail.ThreatName, Path.Combine(issueDetail.Path, issueDetail.FileName));
                }
            }

            var resolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State == State.Resolved), Severity.Error) };
            var unresolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State != State.Resolved), Severity.Error) };
            ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Success, resolvedFindings, unresolvedFindings, false));
        }

        /// <summary>
        /// Marks all issues resolved first, then emits progress 0, 10, … 100 in eleven steps half a
        /// second apart (about 5.5 seconds) before reporting Success.
        /// </summary>
        private void StartDummyRepairAsync()
        {
            _logger.Information("AV resolve simulation...");
            for (var i = 0; i < _issueStorage.Count; i++)
            {
                var issueDetail = _issueStorage.ElementAt(i);
                FixIssue(issueDetail);
            }

            for (var i = 0; i <= 10; i++)
            {
                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(i * 10, "AV_CURING_VIRUSES", "", ""));
                Thread.Sleep(500);
            }

            var resolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State == State.Resolved), Severity.Error) };
            var unresolvedFindings = new[] { new Finding(IssueType.Malware, (ulong)_issueStorage.Count(m => m.State != State.Resolved), Severity.Error) };
            ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Success, resolvedFindings, unresolvedFindings, false));
        }

        /// <summary>
        /// Both the real and the simulated resolve paths count an issue as resolved only through
        /// this state change.
        /// </summary>
        private void FixIssue(MalwareIssueDetail issueDetail)
        {
            // don't actually fix anything.
            issueDetail.State = State.Resolved;
        }

        #endregion

        /// <summary>
        /// Signals the running scanner through a named global event rather than stopping the
        /// process. CreateEvent opens the event if it already exists, and the last Win32 error then
        /// reports whether it did. Only code 183 leads to PulseEvent; any other code is logged as
        /// the event not existing. The handle is closed in finally, whichever branch ran.
        /// </summary>
        private void CancelAvScan()
        {
            var hEvent = IntPtr.Zero;

            try
            {
                _logger.Information("Requesting scan to be canceled.");
                hEvent = NativeMethods.CreateEvent(IntPtr.Zero, false, false, "Global\\AVSCAN_GLOBAL_EVENT");
                if (hEvent == IntPtr.Zero) _logger.Error("Requesting scan to be canceled failed. Event not found ({LastWin32Error}).", Marshal.GetLastWin32Error());
                if (Marshal.GetLastWin32Error() != 183) _logger.Warning("Requesting scan to be canceled failed. Event does not exist. (lastWin32Error).");
                else if (NativeMethods.PulseEvent(hEvent)) _logger.Information("Requesting scan to be canceled succeed.");
                else _logger.Error("Requesting scan to be canceled failed. Cannot pulse event ({LastWin32Error}).", Marshal.GetLastWin32Error());
            }
            catch (Exception e)
            {
                _logger.Error(e, "Requesting scan to be canceled failed.");
            }
            finally
            {
                if (hEvent != IntPtr.Zero) NativeMethods.CloseHandle(hEvent);
            }
        }

        /// <summary>
        /// Without a given severity, the count decides it: 3 detections give Error and 0 gives
        /// Good. An errorMessage becomes a one-item list and null gives an empty one, while
        /// prerequisites are always empty.
        /// </summary>
        private void InvokeScanFinished(OperationResult result, ulong detections, string errorMessage = null, Severity? severity = null)
        {
            severity = severity ?? (detections > 0 ? Severity.Error : Severity.Good);
            ScanFinished?.Invoke(this, new ScanFinishedEventArgs(result, new[] { new Finding(IssueType.Malware, detections, severity.Value) }, Enumerable.Empty<Prerequisite>(), errorMessage == null ? Enumerable.Empty<string>() : new[] { errorMessage }));
        }

        #endregion
    }
}
