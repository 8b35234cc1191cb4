/*
 * Scans and resolves privacy-setting issues for a single issue type, running each operation on a
 * background task and reporting through progress and finished events. A scan asks the privacy
 * profile service for the current level and compares settings against it. It stores one detail per
 * reported issue in a shared list, which GetDetails hands out and a resolve later shrinks. A
 * resolve first checks the license. It then either reapplies the current level to everything, or
 * enables only the non-excluded items and applies the Custom level. In both cases it blocks on a
 * wait handle until the service raises ApplyFinished. Registry values can switch scanning to a
 * dummy run and resolving to a timed simulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;
using Serilog;


namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    /// <inheritdoc cref="IIssueScannerResolver"/>
    [ExportEx(typeof(IIssueScannerResolver))]
    public class PrivacyScannerResolver : IIssueScannerResolver
    {
        /// <summary>
        /// The only issue type listed in SupportedIssueTypes and stamped on the findings this class
        /// reports.
        /// </summary>
        const IssueType SupportedIssueType = IssueType.PrivacySettings;

        private readonly ILogger _logger = LoggerFactory.GetLogger<PrivacyScannerResolver>(Component.ScanAndResolveService);
        /// <summary>
        /// Issue details from the last scan. A scan clears and refills it in place. A resolve
        /// either clears it or swaps in a new list holding only the excluded items, so comparing
        /// its count before and after a resolve gives the number resolved.
        /// </summary>
        private List<PrivacySettingsIssueDetail> _storage = new List<PrivacySettingsIssueDetail>();
        /// <summary>
        /// Starts unsignalled; OnApplyFinished sets it and ApplySettings waits on it. Being
        /// auto-reset, each WaitOne consumes one Set and the handle drops back to unsignalled for
        /// the next resolve.
        /// </summary>
        private readonly AutoResetEvent _applyDone = new AutoResetEvent(false);
        private readonly IPrivacyProfileServiceHost _privacyProfile;
        private readonly IRegistry _registry;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;


        #region Constructors

        public PrivacyScannerResolver(IPrivacyProfileServiceHost privacyProfileService, IRegistry registry,
            ILicenseFeatureProvider licenseFeatureProvider, IResolverLoggerFactory resolverLoggerFactory)
        {
            _privacyProfile = privacyProfileService;
            _registry = registry;
            _licenseFeatureProvider = licenseFeatureProvider;
            _resolverLoggerFactory = resolverLoggerFactory;
        }

        #endregion


        #region IIssueScannerResolver

        /// <inheritdoc cref="IIssueScannerResolverInfo.SupportedIssueTypes"/>
        public IEnumerable<IssueType> SupportedIssueTypes => new[] { SupportedIssueType };

        /// <inheritdoc cref="IIssueScannerResolver.ScanProgressChanged"/>
        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        /// <inheritdoc cref="IIssueScannerResolver.ResolveProgressChanged"/>
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;
        /// <inheritdoc cref="IIssueScannerResolver.ScanFinished"/>
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        /// <inheritdoc cref="IIssueScannerResolver.ResolveFinished"/>
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        /// <inheritdoc cref="IIssueScannerResolver.ResolveEvenIfNothingWasReportedDueToLicense"/>
        public bool ResolveEvenIfNothingWasReportedDueToLicense() => false;

        /// <inheritdoc cref="IIssueScannerResolver.StartScan"/>
        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // Returns immediately; scan results arrive only through ScanProgressChanged and
            // ScanFinished raised from the background task.
            Task.Factory.StartNew(
                () =>
                {
                    // A value of 1 under the product key swaps the real scan for RunDummyScan; a
                    // missing value reads as 0, so the real scan is the default.
                    if (_registry.ReadInteger(ProductDefinitions.RegKey, "UseAVDummyScan", 0) == 1)
                    {
                        RunDummyScan();
                        return;
                    }
                    RunPrivacyScan(sessionId);
                })
                ;
        }

        /// <inheritdoc cref="IIssueScannerResolver.StartResolve"/>
        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // Returns immediately. Any exception inside the try, including from the service calls
            // in ApplySettings, ends in the catch that reports Failure.
            Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                    ResolveProgressChanged?.Invoke(this,
                        new ProgressEventArgs(0, "PPW_ApplyingSettings", "", ""));

                    // Save old storage count
                    int oldStorageCount = _storage.Count;
                    // Without the AutoTuning license feature nothing is applied. The resolve still
                    // reports Success, with zero items secured, all oldStorageCount items still
                    // detected and the flag false.
                    if (!IsFeatureEnabled())
                    {
                        ResolveFinished?.Invoke(this,
                            new ResolveFinishedEventArgs(OperationResult.Success,
                                new List<Finding>
                                {
                                        new Finding(SupportedIssueType, 0, Severity.AMSecure,
                                            ulong.MaxValue)
                                },
                                new List<Finding>
                                {
                                        new Finding(SupportedIssueType, (ulong) oldStorageCount,
                                            Severity.Detected,
                                            ulong.MaxValue)
                                },
                                false));
                        ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100, "", "", ""));
                        return;
                    }

                    // Call Apply settings in another thread
                    ApplySettings(itemsToExclude.ToList());
                    // Items the resolve removed from storage. Example: 12 scanned issues with 3
                    // excluded leave 3 in storage, so 12 - 3 = 9 resolved. With nothing excluded,
                    // storage is cleared and all 12 count. In the simulation path storage is
                    // untouched, giving 0.
                    ulong resolvedIssues = (ulong) (oldStorageCount - _storage.Count);
                    _logger.Information("({SupportedIssueType}) Privacy resolved settings: {ResolvedSettings}, skipped: {Count}",
                        SupportedIssueType, resolvedIssues, _storage.Count);

                    // The first list carries the resolved count as AMSecure and the second the
                    // items still left as Detected. The final flag is true only when at least one
                    // item was resolved.
                    ResolveFinished?.Invoke(this,
                        new ResolveFinishedEventArgs(OperationResult.Success,
                            new List<Finding>
                            {
                                new Finding(SupportedIssueType, resolvedIssues, Severity.AMSecure, ulong.MaxValue)
                            },
                            new List<Finding>
                            {
                                new Finding(SupportedIssueType, (ulong) _storage.Count, Severity.Detected,
                                    ulong.MaxValue)
                            },
                            resolvedIssues > 0));
                    ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100, "", "", ""));
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Privacy resolve failed.");
                        // Detaches the apply handler so that a failure between subscribing and
                        // ApplyFinished leaves no handler attached after this resolve. Removing a
                        // handler that is not attached has no effect.
                        _privacyProfile.ApplyFinished -= OnApplyFinished;
                        // Reports Failure with zero resolved and whatever storage holds at this
                        // point as still detected.
                        ResolveFinished?.Invoke(this,
                            new ResolveFinishedEventArgs(OperationResult.Failure,
                                new List<Finding>
                                {
                                    new Finding(SupportedIssueType, 0, Severity.AMSecure, ulong.MaxValue)
                                },
                                new List<Finding>
                                {
                                    new Finding(SupportedIssueType, (ulong) _storage.Count, Severity.Detected,
                                        ulong.MaxValue)
                                },
                                false));
                        ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100, "", "", ""));
                    }
                });
        }

        #endregion


        #region IIssueScannerResolverDetails

        /// <inheritdoc cref="IIssueScannerResolverDetails.GetFreeDetails"/>
        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            // Free and full details are identical: both return the stored list.
            return GetDetails(issueType);
        }

        /// <inheritdoc cref="IIssueScannerResolverDetails.GetDetails"/>
        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            // Any other issue type gets an empty sequence.
            if (issueType != IssueType.PrivacySettings)
            {
                return Enumerable.Empty<PrivacySettingsIssueDetail>();
            }

            // Returns the live list, not a copy. A later scan clears and refills this same object,
            // whereas a partial resolve replaces the field with a new list.
            return _storage;
        }

        #endregion


        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path releases the wait handle; with disposing false nothing is
        /// touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _applyDone?.Dispose();
        }

        #endregion

        /// <summary>
        /// Adds 100 generated details at about 10 ms each, raising progress 0 to 99 after each one,
        /// then reports Success with the storage count.
        /// </summary>
        private void RunDummyScan()
        {
            for (var i = 0; i < 100; i++)
            {
                _storage.Add(new PrivacySettingsIssueDetail("DummyResult_" + i, State.Detected));
                Thread.Sleep(TimeSpan.FromMilliseconds(10));
                ScanProgressChanged?.Invoke(this, new ProgressEventArgs(i, "", "", ""));
            }

            ScanFinished?.Invoke(this,
                new ScanFinishedEventArgs(OperationResult.Success,
                    new List<Finding> {new Finding(IssueType.PrivacySettings, (ulong) _storage.Count, Severity.Detected, ulong.MaxValue)},
                    Enumerable.Empty<Prerequisite>()));
        }

        /// <summary>
        /// Synchronous check of the session's current level; progress jumps to 70 once it returns.
        /// Unknown is replaced with Top, so the comparison that follows gets a concrete level.
        /// </summary>
        private PrivacyLevel GetCurrentPrivacyLevel(int sessionId)
        {
            var response = _privacyProfile.Check(new PrivacyProfileCheckArgs {SynchMode = true, SessionId = sessionId});
            ScanProgressChanged?.Invoke(this, new ProgressEventArgs(70, "", "", ""));
            return response.Level != PrivacyLevel.Unknown ? response.Level : PrivacyLevel.Top;
        }

        /// <summary>
        /// Starts to scan privacy issues immediately
        /// </summary>
        private void RunPrivacyScan(int sessionId)
        {
            try
            {
                // Clears the previous result first, so details from an earlier scan never mix with
                // this one.
                _storage.Clear();

                // GetCurrentPrivacyLevel is evaluated as the argument, so the service compares
                // against the level it has just reported.
                var privacyScanProblems = _privacyProfile.CompareCurrentLevel(new PrivacyProfileLevelArgs
                {
                    SessionId = sessionId,
                    Level = GetCurrentPrivacyLevel(sessionId)
                });
                // A non-Success response ends the scan with Failure, a zero finding count and the
                // response in the message, leaving storage empty.
                if (privacyScanProblems.Response != EResponse.Success)
                {
                    _logger.Error("Privacy scan failed: can't compare privacy level, response = {Response}",
                        privacyScanProblems.Response);
                    ScanFinished?.Invoke(this,
                        new ScanFinishedEventArgs(OperationResult.Failure,
                            new List<Finding> {new Finding(SupportedIssueType, 0, Severity.Detected, ulong.MaxValue)},
                            Enumerable.Empty<Prerequisite>(),
                            $"Privacy scan failed: can't compare privacy level, response = {privacyScanProblems.Response}"));
                    return;
                }

                // Save issues list
                foreach (var rule in privacyScanProblems.Issues)
                {
                    // Each issue is stored with its ToString() text as Id. SynchronizeSelected
                    // later converts that Id back with Convert.ToInt32, so a non-numeric text
                    // makes a partial resolve fail.
                    _storage.Add(new PrivacySettingsIssueDetail(rule.ToString(), State.Detected));
                }

                // Finished scanning
                ScanProgressChanged?.Invoke(this, new ProgressEventArgs(100, "", "", ""));
                _logger.Information("({SupportedIssueType}) Finished scan ({Count}) with result {Warning}",
                    SupportedIssueType, _storage.Count, Severity.Detected);

                ScanFinished?.Invoke(this,
                    new ScanFinishedEventArgs(OperationResult.Success,
                        new List<Finding> {new Finding(SupportedIssueType, (ulong) _storage.Count, Severity.Detected, ulong.MaxValue)},
                        Enumerable.Empty<Prerequisite>()));
            }
            catch (Exception e)
            {
                _logger.Error(e, "Privacy scan failed.");
                // Reports whatever was stored before the exception as the finding count.
                ScanFinished?.Invoke(this,
                    new ScanFinishedEventArgs(OperationResult.Failure,
                        new List<Finding> {new Finding(SupportedIssueType, (ulong) _storage.Count, Severity.Detected, ulong.MaxValue)},
                        Enumerable.Empty<Prerequisite>(), "Privacy scan failed: " + e.Message));
            }
        }


        // Set privacy level to Custom to run our secure settings after user approved our issues list
        // WaitOne until all asynchronous actions will be finished
        private void ApplySettings(List<IIssueDetail> itemsToExclude)
        {

            // Any ResolveEnabled value other than 1 (the default when missing) runs a simulation.
            // It changes no settings and leaves storage as is, so the caller computes zero
            // resolved.
            if (_registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) != 1)
            {
                // Resolve simulation
                _logger.Information("Privacy resolve simulation...");
                var percent = 0;
                const int maxCount = 10;
                const int ticks = 500;
                for (var i = 1; i <= maxCount; i++)
                {
                    // 100 / maxCount / 2 is integer math giving 5. Progress therefore climbs 5, 10
                    // ... 50 over ten 500 ms steps, about five seconds in all, ending at the same
                    // 50 the real path reports before waiting.
                    percent = i * (100 / maxCount / 2);
                    ResolveProgressChanged?.Invoke(this,
                        new ProgressEventArgs(percent, "PPW_ApplyingSettings", "", ""));
                    Thread.Sleep(ticks);
                }
                return;
            }
            // The resolver log is disposed at the end of this block, before the wait for
            // ApplyFinished.
            using (var privacyLog = _resolverLoggerFactory.CreateLogger("Privacy", true))
            {
                // Subscribed before Apply is called, so an ApplyFinished raised during or soon
                // after Apply still sets _applyDone. The handler removes itself when it runs.
                _privacyProfile.ApplyFinished += OnApplyFinished;

                // With nothing excluded, every detected item is resolved by reapplying the
                // service's current level. Top is used when the service is uninitialized or
                // reports Unknown. The log is written before storage is cleared, so it lists all
                // items, and then all of them count as resolved.
                if (!itemsToExclude.Any())
                {
                    var currentLevel = PrivacyLevel.Top;
                    var getLevelResponse = _privacyProfile.GetStatus(new PrivacyProfileStatusArgs());
                    if (getLevelResponse.Initialized && getLevelResponse.Level != PrivacyLevel.Unknown)
                    {
                        currentLevel = getLevelResponse.Level;
                    }

                    UpdateLogfile(currentLevel, privacyLog);

                    _privacyProfile.Apply(new PrivacyProfileApplyArgs
                    {
                        Level = currentLevel,
                        Mode = PrivacyProfileMode.Auto
                    });
                    _storage.Clear();
                }
                else
                {
                    // Enables each non-excluded item individually and leaves only the excluded
                    // ones in storage; the Custom level is then applied.
                    SynchronizeSelected(itemsToExclude);
                    UpdateLogfile(PrivacyLevel.Custom, privacyLog);

                    _privacyProfile.Apply(new PrivacyProfileApplyArgs
                    {
                        Level = PrivacyLevel.Custom,
                        Mode = PrivacyProfileMode.Auto
                    });
                }
            }

            ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(50, "PPW_ApplyingSettings", "", ""));
            // Blocks the background task until OnApplyFinished signals. There is no timeout, so
            // the resolve completes only after the service raises ApplyFinished.
            _applyDone.WaitOne();
        }

        // Synchronize selected features/categories/rules
        private void SynchronizeSelected(List<IIssueDetail> itemsToExclude)
        {
            // Collects the excluded items, which become the new storage.
            List<PrivacySettingsIssueDetail> synchronizeList = new List<PrivacySettingsIssueDetail>();

            foreach (PrivacySettingsIssueDetail item in _storage)
            {
                // Excluded issues stay in storage
                if (itemsToExclude.Any(i => i.Id == item.Id))
                {
                    synchronizeList.Add(item);
                    continue;
                }
                // Selected items will be enabled by default
                _privacyProfile.Synchronize(new PrivacyProfileSynchArgs
                {
                    Id = Convert.ToInt32(item.Id),
                    Mode = PrivacyProfileMode.Set,
                    IsEnabled = true
                });
            }

            // Swapping the field rather than removing items means a list obtained earlier from
            // GetDetails still holds the old contents.
            _storage = synchronizeList;
        }

        private void UpdateLogfile(PrivacyLevel level, ResolverLogger logFile)
        {
            // Writes a level header, then one resolve entry per Id currently in storage, so what
            // gets logged depends on whether this runs before or after storage changes.
            logFile.WriteLine("Privacy Level: " + level + Environment.NewLine);
            // Write selected resolve list to logFile
            foreach (PrivacySettingsIssueDetail item in _storage)
            {
                logFile.ResolvePrivacy(item.Id);
            }
        }

        // Event is used to stop WaitOne
        private void OnApplyFinished(object sender, Dalrotia.Spotlight.Common.Interface.Arguments.DefaultArgs e)
        {
            // Removes itself first so each subscription signals at most once, then releases the
            // thread waiting in ApplySettings.
            _privacyProfile.ApplyFinished -= OnApplyFinished;
            _applyDone.Set();
        }

        /// <summary>
        /// Only resolving is gated by the AutoTuning feature; scanning does not check it.
        /// </summary>
        private bool IsFeatureEnabled()
        {
            var legacyFeatureLicenseProvider = _licenseFeatureProvider;
            return legacyFeatureLicenseProvider.HasFeature(LicenseFeature.AutoTuning);
        }
    }
}
