/*
 * Scans for unsecure Wi-Fi networks and resolves them as a single issue type. StartScan and
 * StartResolve start their work on the thread pool and return at once, and results come back only
 * through the ScanFinished and ResolveFinished events. Scan replaces the stored list in _issues,
 * which GetDetails, GetFreeDetails and Resolve all read, so Resolve acts on whatever the latest
 * scan left there. Registry values decide whether the scan is simulated and whether a resolve
 * really untrusts networks.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IIssueScannerResolver))]
    public class VpnScanResolver : IIssueScannerResolver
    {
        private readonly IWiFiManager _wiFiManager;
        private readonly IRegistry _registry;
        /// <summary>
        /// If the Wi-Fi manager returns null this becomes null, and GetDetails then returns null.
        /// </summary>
        private IEnumerable<IIssueDetail> _issues = new List<IssueDetail>();
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnScanResolver>(Component.Vpn);
        private readonly IEnumerable<Finding> _emptyFindings = new List<Finding>();

        public VpnScanResolver(IWiFiManager wifiManager, IRegistry registry)
        {
            _wiFiManager = wifiManager;
            _registry = registry;
        }

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        /// <summary>
        /// A missing value defaults to 1, so resolving is on, and any nonzero integer counts as
        /// true. Both flags are read from the registry on each access, so a change takes effect on
        /// the next use.
        /// </summary>
        public bool ResolveEnabled => _registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) != 0;
        public bool SimulateScan => _registry.ReadInteger(ProductDefinitions.RegKey, "VpnSimulateScan", 0) != 0;

        public IEnumerable<IssueType> SupportedIssueTypes => new[] { IssueType.UnsecureWifi };

        /// <summary>
        /// Returns the same stored list as GetDetails, whatever the issue type.
        /// </summary>
        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            return _issues;
        }

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            // Catch.All wraps only the Task.Run call, and the task it returns is not awaited, so
            // errors inside Scan are handled by Scan's own try/catch. The session id, token and
            // scan context are not used.
            Catch.All(() => Task.Run(async () => await Scan()), _logger);
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            Catch.All(() => Task.Run(async () => await Resolve(itemsToExclude)), _logger);
        }

        private async Task Scan()
        {
            try
            {
                _logger.Debug("Scanning ...");

                if (SimulateScan)
                {
                    _issues = new List<UnsecureWifi>
                    {
                        new UnsecureWifi("11", State.Detected, "Unsecure_WiFi"),
                        new UnsecureWifi("22", State.Detected, "┓┏ 凵 =╱⊿┌┬┐")
                    };
                }
                else
                {
                    // Kept as a list, so the states that Resolve sets stay on the stored issues.
                    _issues = (await _wiFiManager.GetUnsecureWifiList())?.ToList();
                }

                // Any non-empty result becomes one finding whose count is the number of networks,
                // e.g. three networks give one Medium finding with count 3. A null or empty result
                // gives no findings.
                var findingsList = _issues != null && _issues.Any()
                                        ? new Finding[] { new Finding(IssueType.UnsecureWifi, (ulong)_issues.Count(), Severity.Medium, ulong.MaxValue) }
                                        : _emptyFindings;
                ScanProgressChanged?.Invoke(this, new ProgressEventArgs(100));
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult.Success, findingsList, Enumerable.Empty<Prerequisite>()));
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Scan failed");
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult.Error, _emptyFindings, Enumerable.Empty<Prerequisite>(), $"Wifi scan failed: {ex.Message}"));
            }
        }

        /// <summary>
        /// Processes every stored issue whose Id matches no excluded item's Id, then reports how
        /// many were processed in one finding.
        /// </summary>
        private async Task Resolve(IEnumerable<IIssueDetail> itemsToExclude)
        {
            try
            {
                if (!ResolveEnabled)
                {
                    _logger.Information("VPN resolve simulation...");
                }

                _logger.Debug("Resolving ...");

                // The cast assumes every stored issue is an UnsecureWifi, which holds for both
                // ways a scan fills the list. Excluded networks are left as they are.
                var issuesToResolve = _issues.Where(issue => itemsToExclude.All(excluded => excluded.Id != issue.Id)).ToList();
                foreach (var issue in issuesToResolve)
                {
                    // When resolving is disabled, the loop still marks each issue Resolved, so the
                    // result looks like a real resolve without calling the VPN service.
                    if (ResolveEnabled)
                    {
                        await _wiFiManager.Untrust(issue.Id);
                    }

                    ((UnsecureWifi)issue).State = State.Resolved;
                }

                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(100));
                // The count is the number of processed issues, e.g. five stored networks with two
                // excluded report 3.
                var findingsList = new Finding[] { new Finding(IssueType.UnsecureWifi, (ulong)issuesToResolve.Count, Severity.Medium, ulong.MaxValue) };
                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Success, findingsList, Enumerable.Empty<Finding>()));
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Resolve failed");
                // Any exception, including one from Untrust partway through the loop, reports
                // Error with no findings. Issues already marked Resolved keep that state.
                ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(OperationResult.Error, _emptyFindings, Enumerable.Empty<Finding>()));
            }
        }
    }
}
