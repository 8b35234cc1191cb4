/*
 * Checks for, and offers to fix, one issue: the local firewall being switched off. StartScan and
 * StartResolve hand parameterless overloads to the task runner. Those overloads query or enable
 * IFirewall on a pool thread, then report through ReportScanResult or ReportResolveResult, which
 * raise a 100% progress event followed by the finished event. The only kept state is the injected
 * services, so every outcome reaches callers through events. The issue type is offered only when
 * the endpoint reports firewall support and both feature flags are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;
using Serilog;
using ScanFinishedEventArgs = Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Services
{
    /// <summary>
    /// AppendNotKeyed adds this implementation to the IIssueScannerResolver registrations rather
    /// than replacing one already exported.
    /// </summary>
    [ExportEx(typeof(IIssueScannerResolver), IfAlreadyExported.AppendNotKeyed)]
    internal class DalrotiaFirewallIssueScannerResolver : IIssueScannerResolver
    {
        public event EventHandler<ProgressEventArgs>? ScanProgressChanged;
        public event EventHandler<ScanFinishedEventArgs>? ScanFinished;
        public event EventHandler<ProgressEventArgs>? ResolveProgressChanged;
        public event EventHandler<ResolveFinishedEventArgs>? ResolveFinished;

        private readonly IProductFeatureSet _productFeatureSet;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IFirewall _firewall;
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<DalrotiaFirewallIssueScannerResolver>();

        public DalrotiaFirewallIssueScannerResolver(
            IProductFeatureSet productFeatureSet,
            IFirewall firewall,
            ITaskRunner taskRunner,
            IEndpointProtectionInfo endpointProtectionInfo)
        {
            _productFeatureSet = productFeatureSet;
            _taskRunner = taskRunner;
            _firewall = firewall;
            _endpointProtectionInfo = endpointProtectionInfo;
        }

        public IEnumerable<IssueType> SupportedIssueTypes
        {
            get
            {
                // Contains yields a nullable bool, and GetValueOrDefault turns an unknown answer
                // into false, so any flag that is unknown or absent leaves the list empty.
                if (_endpointProtectionInfo.IsFirewallSupported &&
                    _productFeatureSet.Contains("IntegratedFirewallSdk").GetValueOrDefault() &&
                    _productFeatureSet.Contains("SmartScanFirewallEnabled").GetValueOrDefault())
                {
                    return new[] { IssueType.DalrotiaFirewallDisabled };
                }

                return Array.Empty<IssueType>();
            }
        }

        public void StartScan(int sessionId, System.Threading.CancellationToken cancellationToken, ScanContext scanContext)
        {
            try
            {
                // The method group is the private parameterless StartScan, not this public
                // overload. If starting throws OperationCanceledException, a Canceled result is
                // still reported, so listeners get ScanFinished either way.
                _taskRunner.StartOnThreadPoolThread(StartScan, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                ReportScanResult(OperationResult.Canceled);
            }
        }

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // Runs the private StartResolve with no cancellation token.
            _taskRunner.StartOnThreadPoolThread(StartResolve);
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType) => GetDetails(issueType);

        /// <summary>
        /// No details are produced for any issue type, and GetFreeDetails returns the same empty
        /// array.
        /// </summary>
        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType) => Array.Empty<IIssueDetail>();

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        private void StartScan()
        {
            try
            {
                // The firewall counts as enabled only when the provider is the local interface and
                // it is active. A different provider yields false, which ReportScanResult turns
                // into a High finding.
                var result = _firewall.ProviderType == FirewallProviderType.LocalInterface && _firewall.IsActive;
                ReportScanResult(OperationResult.Success, result);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to get EndpointProtection Firewall status");
                // No flag is passed, so ReportScanResult's null default raises no finding on
                // failure.
                ReportScanResult(OperationResult.Failure);
            }
        }

        private void StartResolve()
        {
            try
            {
                // For a non-local provider nothing is enabled, and reporting false puts the issue
                // in the remaining findings, not the resolved ones.
                if (_firewall.ProviderType != FirewallProviderType.LocalInterface)
                {
                    ReportResolveResult(OperationResult.Success, false);
                    return;
                }

                // A false return reports Failure with a null flag, so both finding lists stay
                // empty.
                if (!_firewall.EnableFirewall())
                {
                    ReportResolveResult(OperationResult.Failure);
                    return;
                }

                ReportResolveResult(OperationResult.Success, true);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to get EndpointProtection Firewall status");
                ReportResolveResult(OperationResult.Failure);
            }
        }

        private void ReportScanResult(OperationResult result, bool? isFirewallEnabled = null)
        {
            _logger.Information("Scan finished with result {Result}. Firewall enabled: {Enabled}", result, isFirewallEnabled);

            // A null flag (failure or cancel) counts as enabled here. Only an explicit false
            // produces the single High finding with count 1.
            var findings = isFirewallEnabled.GetValueOrDefault(true) ? Array.Empty<Finding>() : new[] { new Finding(IssueType.DalrotiaFirewallDisabled, 1, Severity.High, ulong.MaxValue) };

            ScanProgressChanged?.Invoke(this, new ProgressEventArgs(100, string.Empty, string.Empty, string.Empty));
            ScanFinished?.Invoke(this, new ScanFinishedEventArgs(result, findings, Enumerable.Empty<Prerequisite>()));
        }

        private void ReportResolveResult(OperationResult result, bool? isFirewallEnabled = null)
        {
            _logger.Information("Resolve finished with result {Result}. Firewall enabled: {Enabled}", result, isFirewallEnabled);

            // The flag has three states: true puts a Low finding in resolved, false puts a High
            // finding in remained, and null leaves both arrays empty.
            var resolvedFindings = isFirewallEnabled.GetValueOrDefault() ? new[] { new Finding(IssueType.DalrotiaFirewallDisabled, 1, Severity.Low, ulong.MaxValue) } : Array.Empty<Finding>();
            var remainedFindings = isFirewallEnabled == false ? new[] { new Finding(IssueType.DalrotiaFirewallDisabled, 1, Severity.High, ulong.MaxValue) } : Array.Empty<Finding>();

            // Progress is pushed to 100 before the finished event, in the same order the scan path
            // uses.
            ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100, string.Empty, string.Empty, string.Empty));
            ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(result, resolvedFindings, remainedFindings, false));
        }
    }
}
