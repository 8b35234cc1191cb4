/*
 * Keeps the current smart-scan findings as view models, along with the findings excluded as a
 * whole, per-detail exclusions held in an owned SmartScanDetails, and prerequisites.
 * UpdateFindings replaces findings by issue type. RefreshFindings then drops any whose type the
 * issue type provider no longer supports and raises FindingsChanged; the provider's change event
 * triggers the same refresh. Exclusion calls update the excluded list and raise ExclusionsChanged,
 * while value queries combine a finding's total value with the sizes of its excluded details. Only
 * the findings list is accessed under the lock; the excluded list, details and prerequisites are
 * accessed without it.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using DryIocAttributes;
    using Helper;
    using Serilog;
    using UI.Common.Interface.Settings;
    using ViewModels.SmartScanFindings;

    [ExportEx(typeof(ISmartScanResult))]
    internal class SmartScanResult : ISmartScanResult, ISmartScanResultInternal
    {
        private readonly ISmartScanDetailsInternal _details;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanResult>(Component.Scanner);
        private readonly ILicenseServiceClient _licenseService;
        private readonly ICurrentUserSettings _settings;
        private readonly IIssueTypeProvider _issueTypeProvider;
        private readonly IFindingViewModelFactory _findingViewModelFactory;
        private readonly IIssueTypeVisibilityProvider _issueTypeVisibilityProvider;
        /// <summary>
        /// Holds view models taken from _findings, and IsFindingExcluded checks membership here by
        /// IssueType.
        /// </summary>
        private readonly List<ScanFindingViewModel> _excludedFindings = new List<ScanFindingViewModel>();
        private readonly List<ScanFindingViewModel> _findings = new List<ScanFindingViewModel>();
        private readonly List<Prerequisite> _prerequisites = new List<Prerequisite>();
        private readonly object _findingsLock = new object();

        public SmartScanResult(ILicenseServiceClient licenseService, ICurrentUserSettings settings, IIssueTypeProvider issueTypeProvider, IIssueTypeVisibilityProvider issueTypeVisibilityProvider, IFindingViewModelFactory findingViewModelFactory)
        {
            _licenseService = licenseService;
            _settings = settings;
            _issueTypeProvider = issueTypeProvider;
            _issueTypeProvider.SupportedIssueTypesChanged += (s, a) => RefreshFindings();
            _issueTypeVisibilityProvider = issueTypeVisibilityProvider;
            _findingViewModelFactory = findingViewModelFactory;
            // The details object receives this instance so it can query and change finding
            // exclusion. Both fields refer to the same object, one of them through the internal
            // interface.
            var details = new SmartScanDetails(this);
            _details = details;
            Details = details;
        }

        public event Action ExclusionsChanged;
        public event Action<IssueType> FindingsSelected;
        public event EventHandler FindingsChanged;

        public IEnumerable<ScanFindingViewModel> AllFindings
        {
            get
            {
                lock (_findingsLock)
                {
                    return _findings.OrderBy(f => f.State).ToList();
                }
            }
        }

        public ISmartScanDetails Details { get; }

        public IEnumerable<ScanFindingViewModel> FindingsSelectedForFixing
        {
            get
            {
                lock (_findingsLock)
                {
                    // The Where is materialized under the lock, so callers enumerate a snapshot.
                    return _findings.Where(f => !IsFindingExcluded(f.IssueType) && f.Value != 0).ToList();
                }
            }
        }

        /// <summary>
        /// Lists the ids of excluded details for each type that will be fixed. Types excluded as a
        /// whole are not in IssueTypesToResolve, so they contribute nothing.
        /// </summary>
        public IEnumerable<string> IssuesToExclude => IssueTypesToResolve.SelectMany(f => _details.ExcludedDetails(f).Select(d => d.Id));

        public IEnumerable<IssueType> IssueTypesToResolve => FindingsSelectedForFixing.Select(f => f.IssueType);

        public void Clear()
        {
            _logger.Verbose("Clearing findings");
            lock (_findingsLock)
            {
                _findings.Clear();
            }
            _excludedFindings.Clear();
            _details.Clear();
            _prerequisites.Clear();
            _logger.Verbose("Findings cleared, notifying");
            FindingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public ulong ExcludedValue(IssueType issueType)
        {
            // A wholly excluded finding counts its entire value as excluded; otherwise the sizes
            // of its excluded details are summed. If there is no finding of the type, the result
            // is 0.
            var totalValue = IsFindingExcluded(issueType) ? GetFirstFinding(issueType)?.Value : _details.ExcludedValue(issueType);
            return totalValue ?? 0;
        }

        /// <summary>
        /// The selected value is the total minus the excluded part. For example, a total of 500
        /// with 200 in excluded details gives 300.
        /// </summary>
        public ulong SelectedValue(IssueType issueType)
        {
            var excludedValue = IsFindingExcluded(issueType) ? GetFirstFinding(issueType)?.Value : _details.ExcludedValue(issueType);
            var totalValue = GetFirstFinding(issueType)?.Value;
            if (totalValue == null || excludedValue == null) return 0;
            var selectedSize = totalValue.Value - excludedValue.Value;
            // When nothing remains by value, for example a finding excluded as a whole or one
            // whose total is 0, the result falls back to the sum of Count over the type's included
            // details.
            if (selectedSize == 0)
            {
                ulong count = 0;
                Details.IncludedDetails(issueType).ForEach(d => count += d.Count);
                return count;
            }
            else
            {
                return selectedSize;
            }
        }

        public bool SizeIsZero(IssueType finding)
        {
            // Only Malware can report a zero remaining size; every other type returns false.
            if (finding != IssueType.Malware) return false;
            var totalFinding = GetFirstFinding(finding);
            var excludedSize = IsFindingExcluded(finding) ? totalFinding.Value : _details.ExcludedValue(finding);
            var totalSize = totalFinding?.Value;
            // True when the finding exists and its excluded part equals its whole value, for
            // example a wholly excluded finding, or a total of 0 with nothing excluded.
            return totalSize != null && totalSize.Value - excludedSize == 0;
        }

        public void ExcludeFinding(IssueType issueType, bool partially)
        {
            // When partially is true, nothing is added to the excluded list and the finding stays
            // selected; listeners are notified either way.
            if (!partially)
            {
                // Adding only when no entry of the type exists keeps at most one excluded entry
                // per issue type.
                if (_excludedFindings.All(f => f.IssueType != issueType))
                {
                    var finding = GetFirstFinding(issueType);
                    if (finding != null) _excludedFindings.Add(finding);
                }
            }
            ExclusionsChanged?.Invoke();
        }

        public void ExcludeFindingExplicitly(IssueType issueType)
        {
            if (_excludedFindings.All(f => f.IssueType != issueType))
            {
                var finding = GetFirstFinding(issueType);
                if (finding != null) _excludedFindings.Add(finding);
            }
            // Unlike ExcludeFinding, this also moves every included detail of the type into the
            // excluded set.
            _details.ExcludeByType(issueType);
            ExclusionsChanged?.Invoke();
        }

        public void IncludeFinding(IssueType issueType)
        {
            // Details are left where they are, so individually excluded details stay excluded
            // after the finding is included again.
            _excludedFindings.RemoveAll(f => f.IssueType == issueType);
            ExclusionsChanged?.Invoke();
        }

        public void IncludeFindingExplicitly(IssueType issueType)
        {
            _excludedFindings.RemoveAll(f => f.IssueType == issueType);
            _details.IncludeByType(issueType);
            ExclusionsChanged?.Invoke();
        }

        public bool IsFindingExcluded(IssueType issueType)
        {
            return _excludedFindings.Any(f => f.IssueType == issueType);
        }

        public void SelectFindings(IssueType issueType)
        {
            FindingsSelected?.Invoke(issueType);
        }

        public void UpdateFindings(IEnumerable<Finding> newFindings)
        {
            _logger.Verbose("Updating findings");
            var mainLicense = _licenseService.GetMainLicense()?.License;
            // Types visible during a scan under the main license are worked out once, before the
            // lock, and passed to the factory for each finding.
            var typesToResolveImmediately = new List<IssueType>(newFindings
                .Select(f => f.IssueType)
                .Distinct()
                .Where(issueType => _issueTypeVisibilityProvider.IsVisibleDuringScan(issueType, mainLicense)));

            lock (_findingsLock)
            {
                foreach (var finding in newFindings)
                {
                    // Any earlier view model of the same type is removed before the new one is
                    // added, so each type has one entry; if newFindings repeats a type, the last
                    // one wins.
                    _findings.RemoveAll(item => item.IssueType == finding.IssueType);
                    _findings.Add(_findingViewModelFactory.CreateScanResult(finding, typesToResolveImmediately.Contains(finding.IssueType)));
                }
            }
            _logger.Verbose("Findings updated");
            // Runs after the replacement so that newly added unsupported types are dropped before
            // FindingsChanged fires.
            RefreshFindings();
        }

        public IEnumerable<Prerequisite> AllPrerequisites => _prerequisites;

        public IEnumerable<Prerequisite> PrerequisitesSelectedForFixing => _prerequisites.Where(p => !IsFindingExcluded(p.IssueType));

        public void UpdatePrerequisites(IEnumerable<Prerequisite> newPrerequisites)
        {
            // Existing prerequisites whose type appears in the new batch are replaced; all others
            // are kept.
            _prerequisites.RemoveAll(p => newPrerequisites.Any(n => n.IssueType == p.IssueType));
            _prerequisites.AddRange(newPrerequisites);
        }

        public void UpdateScanDate()
        {
            // The first-scan timestamp is written only while the setting still holds its
            // DateTime.MinValue default, so later scans leave it unchanged.
            if (_settings.Read(SettingsSections.Common, "FirstSmartScan", DateTime.MinValue) == DateTime.MinValue)
                _settings.Write(SettingsSections.Common, "FirstSmartScan", DateTime.Now);
        }

        private void RefreshFindings()
        {
            _logger.Verbose("Refreshing findings");
            var allIssueTypes = Enum.GetValues(typeof(IssueType)).Cast<IssueType>();
            var supportedIssueTypes = _issueTypeProvider.GetSupportedIssueTypes();
            var excludedIssueTypes = allIssueTypes.Except(supportedIssueTypes);

            lock (_findingsLock)
            {
                // Removes findings of every IssueType enum value that the provider does not list
                // as supported.
                _findings.RemoveAll(f => excludedIssueTypes.Contains(f.IssueType));
            }
            _logger.Verbose("Findings refreshed, notifying");
            FindingsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when no finding of the type is present; ExcludedValue and SelectedValue
        /// turn that into 0.
        /// </summary>
        private ScanFindingViewModel GetFirstFinding(IssueType issueType)
        {
            lock (_findingsLock)
            {
                return _findings.FirstOrDefault(f => f.IssueType == issueType);
            }
        }
    }
}
