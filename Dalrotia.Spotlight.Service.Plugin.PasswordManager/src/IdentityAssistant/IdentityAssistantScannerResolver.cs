/*
 * Plugs the identity-assistant scanner into the issue scan and resolve pipeline for the single
 * IdentityAssistantInactive issue type. StartScan and StartResolve queue work on a thread-pool
 * thread and return at once, so results arrive only through the progress and finished events. A
 * scan rebuilds the detail list and stores its Finding in _issue, and a resolve reads both, so a
 * scan must complete before a resolve. Resolving means subscribing the email to breach monitoring
 * when the user is licensed and has not excluded the detail. Exceptions in either path are logged
 * and reported as a Failure result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IIssueScannerResolver))]
    public class IdentityAssistantScannerResolver : IIssueScannerResolver
    {
        private const IssueType SupportedIssueType = IssueType.IdentityAssistantInactive;

        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantScannerResolver>();
        private readonly IIdentityAssistantScanner _identityAssistantScanner;
        private readonly IIdentityAssistantLicense _identityAssistantLicense;
        private readonly IBreachMonitorServiceCache _breachMonitor;
        private readonly IEventTracker _eventTracker;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Shared by scan, resolve and GetDetails; each scan clears it, and a completed scan leaves
        /// exactly one detail with Id "0".
        /// </summary>
        private readonly List<IdentityAssistantInactiveIssueDetail> _issueDetails = new List<IdentityAssistantInactiveIssueDetail>();
        /// <summary>
        /// Set by each scan and reset to null after a successful subscribe. ResolveIssuesAsync
        /// reads it without a null check, so resolving again needs a fresh scan first; otherwise
        /// the exception path reports Failure.
        /// </summary>
        private Finding _issue;

        public IdentityAssistantScannerResolver(IIdentityAssistantScanner identityAssistantScanner, IBreachMonitorServiceCache breachMonitor, IIdentityAssistantLicense identityAssistantLicense, IEventTracker eventTracker, ITaskRunner taskRunner)
        {
            _identityAssistantScanner = identityAssistantScanner;
            _breachMonitor = breachMonitor;
            _identityAssistantLicense = identityAssistantLicense;
            _eventTracker = eventTracker;
            _taskRunner = taskRunner;
        }

        public IEnumerable<IssueType> SupportedIssueTypes => new[] { SupportedIssueType };
        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        /// <summary>
        /// Free and full details are the same list here.
        /// </summary>
        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            // Returns the live list, not a copy, so a later scan changes what an earlier caller
            // enumerates.
            return issueType == SupportedIssueType ? _issueDetails : Enumerable.Empty<IIssueDetail>();
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // Returns immediately; the outcome comes only through ResolveFinished and
            // ResolveProgressChanged.
            _taskRunner.RunOnThreadPoolThread(() => ResolveIssuesAsync(itemsToExclude));
        }

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // The token goes to the task runner; ScanAsync takes no token of its own.
            _taskRunner.RunOnThreadPoolThread(ScanAsync, cancellationToken);
        }

        /// <summary>
        /// Builds the one detail, copying the scan result's state, email, source and breach count
        /// into it.
        /// </summary>
        private void SetIssueDetail(Finding finding, ScanResult response)
        {
            // The detail is marked Resolved only when the finding value equals the Subscribed
            // state, otherwise Detected.
            _issueDetails.Add(new IdentityAssistantInactiveIssueDetail(
                "0",
                finding.Value == (ulong)IdentityAssistantState.Subscribed ? State.Resolved : State.Detected,
                response.State,
                response.Email,
                response.EmailSource,
                response.BreachesCount
                ));
        }

        private async Task ScanAsync()
        {
            try
            {
                _eventTracker.IdentityAssistantScanStart();
                // Cleared before the await so a scan that throws leaves no detail from the
                // previous run.
                _issueDetails.Clear();
                var result = await _identityAssistantScanner.ScanAsync();
                _issue = GetFinding(result.State);

                // Must follow GetFinding, since the detail's Resolved or Detected status is read
                // from the finding value.
                SetIssueDetail(_issue, result);

                ScanProgressChanged?.Invoke(this, new ProgressEventArgs(100));
                // Progress 100 is raised before ScanFinished, which carries the single finding.
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult.Success, new[] { _issue }));

                var statistics = new DetailedScanStatistics { IdentityAssistantFeatureEnabled = true };

                // The detail adds its own values to the statistics; the feature flag set above is
                // reported either way.
                _issueDetails.FirstOrDefault()?.FillStatistics(statistics);

                _eventTracker.IdentityAssistantScanStop(statistics);
            }
            catch (System.Exception e)
            {
                _logger.Error(e, "Scan failed for identity assistant");
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult.Failure, Enumerable.Empty<Finding>(),
                    Enumerable.Empty<Prerequisite>(), "Scan failed for identity assistant: " + e.Message));
            }
        }

        private async Task ResolveIssuesAsync(IEnumerable<IIssueDetail> itemsToExclude)
        {
            try
            {
                // Captured up front because a successful subscribe sets _issue to null below.
                var currentIssue = _issue.Value;
                var currentIssueSeverity = _issue.Severity;
                // Stays 0 unless the subscribe succeeds, then becomes 1.
                ulong resolvedIssue = 0;
                // An excluded detail is left as it is: no subscribe, the finding stays remaining.
                if (!_issueDetails.Any(detail => itemsToExclude.Any(item => item.Id == detail.Id)) && await IsActiveUserAsync())
                {
                    // A false result changes nothing, so the scanned value is reported back as
                    // remaining.
                    if (await _breachMonitor.SubscribeAsync())
                    {
                        _logger.Verbose("Successfully subscribed");
                        currentIssue = (ulong)IdentityAssistantState.Subscribed;
                        resolvedIssue = 1;
                        _issue = null;
                    }
                }

                _logger.Verbose("No license or not subscribed");
                // Reports success even when excluded, unlicensed or the subscribe fails; in that
                // case the resolved finding carries 0 and the remaining one the scanned value.
                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Success, new[]
                    {
                        new Finding(IssueType.IdentityAssistantInactive,
                            resolvedIssue, Severity.Informational, ulong.MaxValue)
                    }, new[]
                    {
                        new Finding(IssueType.IdentityAssistantInactive,
                            currentIssue, currentIssueSeverity, ulong.MaxValue)
                    }
                ));

                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100));
            }
            catch (System.Exception e)
            {
                _logger.Error(e, "Resolve failed for identity assistant");
                // A failed resolve reports empty resolved and remaining lists.
                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Failure,
                    Enumerable.Empty<Finding>(), Enumerable.Empty<Finding>(), false));
            }
        }

        /// <summary>
        /// Maps a scan state to a finding. Subscribed keeps its numeric state value at
        /// Informational severity, and EmailNotAvailable keeps its numeric value at Low.
        /// LicensedBreached gets value 1 at Medium, and any other state gets value 1 at Low.
        /// </summary>
        private Finding GetFinding(IdentityAssistantState state)
        {
            switch (state)
            {
                case IdentityAssistantState.Subscribed:
                    return new Finding(IssueType.IdentityAssistantInactive, (ulong)state, Severity.Informational, ulong.MaxValue);
                case IdentityAssistantState.LicensedBreached:
                    return new Finding(IssueType.IdentityAssistantInactive, 1, Severity.Medium, ulong.MaxValue);
                case IdentityAssistantState.EmailNotAvailable:
                    return new Finding(IssueType.IdentityAssistantInactive, (ulong)state, Severity.Low, ulong.MaxValue);
            }

            return new Finding(IssueType.IdentityAssistantInactive, 1, Severity.Low, ulong.MaxValue);
        }

        /// <summary>
        /// Checks the bundle license first and runs the standalone backend check only when that is
        /// missing; unlike the scanner, it does not ask whether the email is already subscribed.
        /// </summary>
        private async Task<bool> IsActiveUserAsync()
        {
            var isActive = _identityAssistantLicense.HasBundleLicense();
            if (!isActive)
            {
                isActive = await _identityAssistantLicense.HasStandaloneLicenseAsync();
            }

            return isActive;
        }
    }
}
