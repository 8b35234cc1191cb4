/*
 * Owns one current scan job and one current resolve job, creates them through the job factory, and
 * re-raises their events as its own. StartScan and StartResolve unhook the previous job, prepare
 * prerequisites for the session, create and wire the new job, start it, then raise ScanStarted or
 * ResolveStarted. Handlers compare the sender with the current job field, so events from a
 * replaced job are dropped. HasScanResults and _skippedFindings carry state from a finished scan
 * to the next resolve: findings whose issue type the provider does not support are added to the
 * resolve's unresolved list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Common.Guards;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(ISmartScanner))]
    public class SmartScanner : ISmartScanner
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanner>();
        private readonly IJobFactory _jobFactory;
        private readonly IGlobalSettings _settings;
        private readonly IScanPrerequisites _scanPrerequisites;
        private readonly IIssueTypeProvider _issueTypeProvider;
        /// <summary>
        /// Read once at construction. When true, StartResolve asks the factory for a fake resolve
        /// job instead of a real one.
        /// </summary>
        private readonly bool _resolveSimulation;
        private ResolveJob _resolveJob;
        private IScanJob _scanJob;
        /// <summary>
        /// Set when the current scan finishes; cleared by cancelling and after a resolve finishes.
        /// </summary>
        public bool HasScanResults { get; private set; }
        /// <summary>
        /// Null until a scan finishes. After that, it holds the findings whose issue type the
        /// provider did not report as supported.
        /// </summary>
        private IEnumerable<Finding> _skippedFindings;

        public event EventHandler<EventArgs> ScanStarted;
        public event EventHandler<ScanProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ScanStepFinishedEventArgs> ScanStepFinished;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<EventArgs> ResolveStarted;
        public event EventHandler<ResolveProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        public SmartScanner(IGlobalSettings settings, IJobFactory jobFactory, IScanPrerequisites scanPrerequisites, IIssueTypeProvider issueTypeProvider)
        {
            _settings = settings;
            _jobFactory = jobFactory;
            _scanPrerequisites = scanPrerequisites;
            _issueTypeProvider = issueTypeProvider;
            _resolveSimulation = _settings.Read(SettingsSections.General, "LansazoResolveSimulation", false);
        }

        public void CancelScan()
        {
            // Does nothing when no job exists or the job is idle.
            if (_scanJob?.InProgress ?? false)
            {
                _logger.Information("Canceling current scan");
                _scanJob.Cancel();
                HasScanResults = false;
            }
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            // Returns an empty sequence before any scan has been started.
            return _scanJob?.GetFreeDetails(issueType) ?? Enumerable.Empty<IIssueDetail>();
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            return _scanJob?.GetDetails(issueType) ?? Enumerable.Empty<IIssueDetail>();
        }

        public void StartScan(int sessionId, IEnumerable<IssueType> issueTypes, ScanContext context, ExecutionMode mode)
        {
            _logger.Information("Start scan");

            // stop running scan
            if (_scanJob != null)
            {
                // Only an on-demand scan cancels a running job. In other contexts the old job
                // keeps running but is unhooked below, so its events stop reaching this class.
                if (context == ScanContext.OnDemadScan)
                {
                    if (true == _scanJob?.InProgress)
                    {
                        _logger.Information("Canceling current scan");
                        _scanJob.Cancel();
                        HasScanResults = false;
                    }
                }

                // Unhooking the replaced job works together with the sender checks in the
                // handlers, so stale events cannot reach subscribers.
                _scanJob.ScanFinished -= ScanJob_ScanFinished;
                _scanJob.ScanProgressChanged -= ScanJob_ScanProgressChanged;
                _scanJob.ScanStepFinished -= ScanJob_ScanStepFinished;
            }

            _scanPrerequisites.PrepareForScan(sessionId);
            _scanJob = _jobFactory.CreateScanJob(mode, issueTypes.ToList());

            // Hooked before Start so that events raised synchronously during Start are not lost.
            _scanJob.ScanProgressChanged += ScanJob_ScanProgressChanged;
            _scanJob.ScanFinished += ScanJob_ScanFinished;
            _scanJob.ScanStepFinished += ScanJob_ScanStepFinished;
            _scanJob.Start(sessionId, context);
            // Raised after Start returns, so a job that finishes synchronously raises ScanFinished
            // before ScanStarted.
            ScanStarted?.Invoke(this, EventArgs.Empty);
        }

        public void StartResolve(int sessionId, IEnumerable<IssueType> issueTypes, IEnumerable<IIssueDetail> itemsToExclude, ExecutionMode mode)
        {
            _logger.Information("Start resolving");

            // The previous resolve job is unhooked but not cancelled.
            if (_resolveJob != null)
            {
                _resolveJob.ResolveFinished -= ResolveJob_ResolveFinished;
                _resolveJob.ResolveProgressChanged -= ResolveJob_ResolveProgressChanged;
            }

            _scanPrerequisites.PrepareForResolve(sessionId);
            _resolveJob = _resolveSimulation
                ? _jobFactory.CreateFakeResolveJob(mode, issueTypes.ToList())
                : _jobFactory.CreateResolveJob(mode, issueTypes.ToList());
            _resolveJob.ResolveProgressChanged += ResolveJob_ResolveProgressChanged;
            _resolveJob.ResolveFinished += ResolveJob_ResolveFinished;

            _resolveJob.Start(sessionId, itemsToExclude);
            ResolveStarted?.Invoke(this, EventArgs.Empty);
        }

        #region private methods

        private void ScanJob_ScanProgressChanged(object sender, ScanProgressEventArgs e)
        {
            var scanJob = Guard.IsOfType<IScanJob>(sender, nameof(sender));

            // The identity check drops progress from a replaced job. The forwarded value comes
            // from the job's Progress rather than from e.
            if (scanJob == _scanJob)
            {
                ScanProgressChanged?.Invoke(this, new ScanProgressEventArgs(scanJob.Progress));
            }
        }

        private void ScanJob_ScanStepFinished(object sender, ScanStepFinishedEventArgs e)
        {
            // The jobs raise this with the scanner as sender; a replaced job is detached in
            // StartScan, so only the current job's steps arrive here.
            ScanStepFinished?.Invoke(sender, e);
        }

        private void ScanJob_ScanFinished(object sender, ScanFinishedEventArgs e)
        {
            var scanJob = Guard.IsOfType<IScanJob>(sender, nameof(sender));
            // The sender is unhooked whether or not it is still the current job.
            scanJob.ScanFinished -= ScanJob_ScanFinished;
            scanJob.ScanProgressChanged -= ScanJob_ScanProgressChanged;
            scanJob.ScanStepFinished -= ScanJob_ScanStepFinished;

            if (scanJob == _scanJob)
            {
                _logger.Information("Scan finished");

                HasScanResults = true;

                // Example: with findings of types A, B and C, and a provider supporting A and B,
                // only the C findings are kept as skipped.
                _skippedFindings = GetFindingsUnsupportedByLicense(scanJob.Findings);
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(scanJob.OperationResult, scanJob.Findings, scanJob.Prerequisites, scanJob.ErrorMessages));
            }
        }

        private void ResolveJob_ResolveFinished(object sender, ResolveFinishedEventArgs e)
        {
            var resolveJob = Guard.IsOfType<ResolveJob>(sender, nameof(sender));
            resolveJob.ResolveFinished -= ResolveJob_ResolveFinished;
            resolveJob.ResolveProgressChanged -= ResolveJob_ResolveProgressChanged;
            // The local time is written on every resolve finish, even for a job that is no longer
            // current.
            _settings.Write(SettingsSections.UserRecommendations, "LastResolve", DateTime.Now);

            if (resolveJob == _resolveJob)
            {
                _logger.Information("Resolve finished");
                // A resolve consumes the scan results, so a new scan is needed before
                // HasScanResults is true again.
                HasScanResults = false;

                var unresolved = resolveJob.UnresolvedFindings;
                // The list is filtered again against the provider's current types, so a type that
                // became supported after the scan drops out.
                _skippedFindings = GetFindingsUnsupportedByLicense(_skippedFindings);
                _skippedFindings.ForEach(finding => unresolved.Add(finding));

                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(resolveJob.OperationResult, resolveJob.ResolvedFindings, unresolved, resolveJob.ErrorMessages, resolveJob.RestartRequired));
            }
            else
            {
                _logger.Warning("Unexpected resolve-job");
            }
        }

        private List<Finding> GetFindingsUnsupportedByLicense(IEnumerable<Finding> findings)
        {
            // The provider is asked for its supported types once per finding.
            return findings.Where(finding => !_issueTypeProvider.GetSupportedIssueTypes().Contains(finding.IssueType)).ToList();
        }



        private void ResolveJob_ResolveProgressChanged(object sender, ResolveProgressEventArgs e)
        {
            var resolveJob = Guard.IsOfType<ResolveJob>(sender, nameof(sender));

            // The same identity check drops progress from a replaced resolve job.
            if (resolveJob == _resolveJob)
            {
                ResolveProgressChanged?.Invoke(this, new ResolveProgressEventArgs(e.Progress));
            }
        }

        #endregion
    }
}
