/*
 * Holds the shared state of the Lansazo smart scan flow and sits between the page view models and
 * the license, scan-result, fix-result, resolver and background-scanner services. Initialize
 * resets the advanced-resolving flag, records whether the flow started without a paid license and
 * clears the scan result. UpdateFindings keeps the latest junk-files finding, which
 * RefreshJunkFindings later recomputes from the recorded junk state. License changes are re-raised
 * through LicenseChanged, and the paid check decides which result entries and updates are
 * produced.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx(typeof(ILansazoSmartScanContext))]
    internal class LansazoSmartScanContext : BindableBase, ILansazoSmartScanContext
    {
        private readonly ILicenseServiceClient _licenseService;
        private readonly ISmartScanResult _smartScanResult;
        private readonly IFixResults _fixResults;
        private readonly IFixResultEntryFactory _fixResultEntryFactory;
        private readonly IIssuesResolver _issuesResolver;
        private readonly IBackgroundScannerServiceClient _backgroundScannerService;
        private bool _isResolvingAdvanced;
        private bool _wasFreeLicenseFlow;
        /// <summary>
        /// Last junk-files finding seen by UpdateFindings; it is null until one arrives, and
        /// RefreshJunkFindings does nothing while it is null.
        /// </summary>
        private Finding _junkFinding;

        public event EventHandler LicenseChanged;

        public LansazoSmartScanContext(ILicenseServiceClient licenseService, ISmartScanResult smartScanResult, IFixResults fixResults, 
            IFixResultEntryFactory fixResultEntryFactory, IIssuesResolver issuesResolver,
            IBackgroundScannerServiceClient backgroundScannerService)
        {
            _licenseService = licenseService;
            _smartScanResult = smartScanResult;
            _fixResults = fixResults;
            _fixResultEntryFactory = fixResultEntryFactory;
            _issuesResolver = issuesResolver;
            _backgroundScannerService = backgroundScannerService;
            // Forwards the license service's event with its original sender and args, so
            // subscribers see the service as sender rather than this context.
            _licenseService.LicenseChanged += (sender, args) => LicenseChanged?.Invoke(sender, args);
        }

        public bool IsResolvingAdvanced
        {
            get { return _isResolvingAdvanced; }
            set { SetProperty(ref _isResolvingAdvanced, value); }
        }

        public IEnumerable<ScanFindingViewModel> GetAllFindings() => _smartScanResult.AllFindings;

        public IEnumerable<FixResultEntryViewModel> GetFixResultEntries()
        {
            var result = new List<FixResultEntryViewModel>();

            // Free-scan entries come first, in the order of LansazoFindingsDefinitions.FreeScans;
            // an issue type with no recorded result adds nothing.
            LansazoFindingsDefinitions.FreeScans.ForEach(m => _fixResults.FixedIssues.Where(i => i.Key == m).ForEach(
                r => result.Add(_fixResultEntryFactory.Create(r.Value.Item1, r.Key, r.Value.Item2))));

            // Without a paid license a single unavailable placeholder stands in for all
            // advanced-scan entries; with one, the advanced entries follow the free ones.
            if (!IsPaidLicenseFlow()) 
            {
                result.Add(_fixResultEntryFactory.CreateUnavailable());
            }
            else
            {
                LansazoFindingsDefinitions.AdvancedScans.ForEach(m => _fixResults.FixedIssues.Where(i => i.Key == m).ForEach(
                    r => result.Add(_fixResultEntryFactory.Create(r.Value.Item1, r.Key, r.Value.Item2))));
            }

            return result;
        }

        public void Initialize()
        {
            IsResolvingAdvanced = false;
            // Captured once here, so WasFreeLicenseFlow keeps reporting the starting state even if
            // the license changes later in the flow.
            _wasFreeLicenseFlow = !IsPaidLicenseFlow();
            _smartScanResult.Clear();
        }

        public void Resolve(IssueType[] issueTypes)
        {
            // For each requested issue type, the ids of its excluded details are gathered into one
            // flat array and passed along with the types.
            _issuesResolver.Resolve(issueTypes, issueTypes.SelectMany(f => _smartScanResult.Details.ExcludedDetails(f).Select(d => d.Id)).ToArray());
        }

        public void UpdateFindings(IEnumerable<Finding> newFindings)
        {
            // Materialized once so the input is enumerated only once, both for the junk search and
            // for the scan result.
            var findings = newFindings.ToList();
            // Only the first junk-files finding in a batch is kept; a batch without one leaves the
            // previous finding in place.
            var found = findings.FirstOrDefault(f => f.IssueType == IssueType.JunkFiles);
            if (found != null)
            {
                _junkFinding = found;
            }
            _smartScanResult.UpdateFindings(findings);
        }

        public void RefreshJunkFindings()
        {
            if (_junkFinding == null || !_fixResults.FixedIssues.ContainsKey(IssueType.JunkFiles)) return;

            // When junk files are recorded as Fixed, the free part is subtracted: Value 500 and
            // FreeValue 200 leave 300; in any other state the full value stays.
            var newValue = _fixResults.FixedIssues[IssueType.JunkFiles].Item1 == ScanStepState.Fixed
                ? _junkFinding.Value - _junkFinding.FreeValue
                : _junkFinding.Value;
            // A zero remainder leaves both the findings and the recorded results unchanged.
            if (newValue == 0) return;
            // Goes through UpdateFindings, so _junkFinding becomes this recomputed finding, which
            // keeps the original FreeValue.
            UpdateFindings(new[]
            {
                new Finding(IssueType.JunkFiles, newValue, Severity.Medium, _junkFinding.FreeValue)
            });
            // Uses the recomputed finding stored by the call above; the last flag is true outside
            // the paid flow.
            _fixResults.Update(ScanStepState.WarningIssues, new[] {_junkFinding}, false, !IsPaidLicenseFlow());
        }

        public void ClearFindings()
        {
            _backgroundScannerService.ClearResults();
        }

        public bool IsPaidLicenseFlow()
        {
            var license = _licenseService.GetMainLicense()?.License;
            if (license == null) return false;
            // No main license, or one without a license object, counts as the free flow; only
            // prime or trial counts as paid.
            return license.IsPrime() || license.IsTrial();
        }

        public bool WasFreeLicenseFlow()
        {
            return _wasFreeLicenseFlow;
        }

        public bool IsRebootRequired() => _fixResults.RebootRequired;
    }
}
