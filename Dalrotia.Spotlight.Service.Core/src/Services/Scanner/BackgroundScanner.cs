/*
 * Runs background scans through the smart scanner, then records telemetry, persists the findings
 * and raises its own ScanFinished event. The constructor subscribes so that any smart-scanner scan
 * start or resolve start clears the stored findings. A change in the supported issue types prunes
 * the stored findings to that new set. StartScan attaches a completion handler that detaches
 * itself on the first finish. The start time field is written by StartScan and read by that
 * handler to compute the duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IBackgroundScanner))]
    internal class BackgroundScanner : IBackgroundScanner
    {
        private readonly ISmartScanner _smartScanner;
        private readonly IEventTracker _eventTracker;
        private readonly IImpersonate _impersonate;
        private readonly IPrivacyProfileServiceHost _privacyProfileService;
        private readonly IIssueTypeProvider _issueTypeProvider;
        private readonly IBackgroundScanResultStorage _storage;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BackgroundScanner>(Component.Scanner);
        /// <summary>
        /// Remains DateTime.MinValue until the first StartScan; each start overwrites it.
        /// </summary>
        private DateTime _backgroundScanStartTime = DateTime.MinValue;

        public event EventHandler<BackgroundScanFinishedEventArgs> ScanFinished;

        public event EventHandler ScanResultsCleared;

        public BackgroundScanner(ISmartScanner smartScanner,
            IEventTracker eventTracker,
            IImpersonate impersonate,
            IPrivacyProfileServiceHost privacyProfileService,
            IIssueTypeProvider issueTypeProvider,
            IBackgroundScanResultStorage storage)
        {
            _smartScanner = smartScanner;
            _eventTracker = eventTracker;
            _impersonate = impersonate;
            _privacyProfileService = privacyProfileService;
            _issueTypeProvider = issueTypeProvider;
            _storage = storage;

            // The storage only wants to know when the scanning starts and when a re-check happens.
            // Therefore we can clean it while the scanning is still in progress
            // to have up-to-date information in the client.
            _smartScanner.ScanStarted += (sender, args) => ClearScanResults();
            _smartScanner.ResolveStarted += (sender, args) => ClearScanResults();
            // Stored findings whose issue type is no longer supported are dropped; if nothing is
            // stored, nothing is written.
            _issueTypeProvider.SupportedIssueTypesChanged += (sender, args)
                => _storage.Cleanup(issueTypeProvider.GetSupportedIssueTypes());
        }

        public void StartScan()
        {
            // With no active session the id falls back to 0, and GetDefaultIssueTypes then yields
            // only the session-independent types.
            var sessionId = _impersonate.GetActiveSessionId().ValueOr(0);

            _logger.Information("Background scan started for session {SessionId}", sessionId);
            // Local time is used here and in CalculateDuration. The persisted finish time uses
            // UtcNow because the executor compares it with the clock's UtcNow.
            _backgroundScanStartTime = DateTime.Now;

            // The handler is attached before the scan starts, so a finish raised during StartScan
            // is still caught.
            _smartScanner.ScanFinished += SmartScanner_ScanFinished;
            _smartScanner.StartScan(Convert.ToInt32(sessionId), GetBackgroundScanIssueTypes(), ScanContext.BackgroundScan,
                ExecutionMode.Automatic);
        }

        public void ClearScanResults()
        {
            _logger.Debug("Clearing background scan findings");
            _storage.ClearFindings();
            ScanResultsCleared?.Invoke(this, EventArgs.Empty);
        }

        public Maybe<IEnumerable<Finding>> GetFindings()
        {
            return _storage.GetFindings();
        }

        private void SmartScanner_ScanFinished(object sender, ScanFinishedEventArgs e)
        {
            // The handler detaches first, so later scans started by other callers of the smart
            // scanner do not reach it.
            _smartScanner.ScanFinished -= SmartScanner_ScanFinished;

            var detailedScanStatistics = TelemetryHelper.GetDetailedScanStatistics(e.Findings);
            var privacyStatus = _privacyProfileService.GetStatus(new PrivacyProfileStatusArgs { ReadStatus = true });
            detailedScanStatistics.PrvacyMode = privacyStatus.Mode.ToString();
            detailedScanStatistics.PrivacyProfile = privacyStatus.Level.ToString();
            _eventTracker.BackgroundScanStop(
                e.OperationResult,
                detailedScanStatistics,
                e.ErrorMessages,
                CalculateDuration(_backgroundScanStartTime));

            // Findings are persisted before ScanFinished is raised, so a listener that calls
            // GetFindings sees the new results.
            _storage.Persist(DateTime.UtcNow, e.Findings);

            _logger.Information("Background scan finished");

            // The ToHashSet step fetches details once per distinct issue type. For example,
            // findings JunkFiles, JunkFiles and Malware lead to GetDetails calls for JunkFiles and
            // Malware only. SelectMany is deferred, so the details are fetched when a listener
            // enumerates them.
            var allDetails = e.Findings.Select(f => f.IssueType)
                .ToHashSet().SelectMany(it => _smartScanner.GetDetails(it));

            ScanFinished?.Invoke(this,
                new BackgroundScanFinishedEventArgs(e.OperationResult, e.Findings, e.Prerequisites, e.ErrorMessages, allDetails));
        }

        private IEnumerable<IssueType> GetBackgroundScanIssueTypes()
        {
            // Only types that are also supported are kept. For example, with no session and
            // support for JunkFiles and Malware, only JunkFiles remains.
            return GetDefaultIssueTypes().Intersect(_issueTypeProvider.GetSupportedIssueTypes());
        }

        private IEnumerable<IssueType> GetDefaultIssueTypes()
        {
            yield return IssueType.RegistryIssues;
            yield return IssueType.JunkFiles;

            // The session is queried again here, and the types after this point are only yielded
            // when a session is active.
            if (!_impersonate.GetActiveSessionId().HasValue())
            {
                yield break;
            }

            yield return IssueType.UnsecureWifi;
            yield return IssueType.PrivacySettings;
            yield return IssueType.BrowserCookies;
            yield return IssueType.Malware;
            yield return IssueType.Performance;
        }

        /// <summary>
        /// The result is null only for a null start time. If StartScan never ran, the start is
        /// MinValue and the duration is very large.
        /// </summary>
        private TimeSpan? CalculateDuration(DateTime? scanStartTime)
        {
            return scanStartTime != null ? DateTime.Now - scanStartTime : null;
        }
    }
}
