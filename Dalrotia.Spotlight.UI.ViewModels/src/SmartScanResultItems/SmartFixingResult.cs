/*
 * Builds the outcome of a fix run. Update takes the resolved and unresolved findings plus a reboot
 * flag, filters each list, and turns what remains into fixed-finding view models through the
 * factory. The scan result is consulted so that a resolved finding with no value of its own can
 * still be kept. Update calls Clear first, so each call replaces the previous result instead of
 * appending to it.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System.Collections.Generic;
    using System.Linq;
    using Acp.Resources.ConnectClient;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using DryIocAttributes;
    using ViewModels.SmartScanFindings;

    [ExportEx(typeof(ISmartFixingResult))]
    internal class SmartFixingResult : ISmartFixingResult
    {
        private readonly ISmartScanResult _smartScanResult;
        private readonly IFindingViewModelFactory _findViewModelFactory;
        private readonly List<FixedFindingViewModel> _resolvedItems = new List<FixedFindingViewModel>();
        private readonly List<FixedFindingViewModel> _unresolvedItems = new List<FixedFindingViewModel>();

        public SmartFixingResult(ISmartScanResult smartScanResult, IFindingViewModelFactory findViewModelFactory)
        {
            _smartScanResult = smartScanResult;
            _findViewModelFactory = findViewModelFactory;
        }

        public bool RebootRequired { get; private set; }

        public IEnumerable<FixedFindingViewModel> ResolvedItems => _resolvedItems;

        public IEnumerable<FixedFindingViewModel> UnresolvedItems => _unresolvedItems;

        public LicenseInformation UsedLicense { get; set; }

        public void Clear()
        {
            RebootRequired = false;
            _resolvedItems.Clear();
            _unresolvedItems.Clear();
        }

        public void Update(IEnumerable<Finding> resolved, IEnumerable<Finding> unresolved, bool reboot)
        {
            Clear();
            // Set before the projections run, because the lambdas passed to the factory read
            // RebootRequired while AddRange enumerates them.
            RebootRequired = reboot;
            // Since && binds tighter than ||, a resolved finding is kept if its value is positive.
            // It is also kept if its type has a nonzero selected value and SizeIsZero is true for
            // it, which the scan result allows only for Malware.
            _resolvedItems.AddRange(
                resolved.Where(finding => finding.Value > 0 || _smartScanResult.SelectedValue(finding.IssueType) > 0 && _smartScanResult.SizeIsZero(finding.IssueType))
                    .Select(finding => _findViewModelFactory.CreateFixedResult(finding, true, RebootRequired)));
            // Unresolved findings are kept only if they have a severity and a nonzero value; all
            // others are dropped.
            _unresolvedItems.AddRange(unresolved.Where(finding => finding.Severity != Severity.None && finding.Value != 0)
                .Select(finding => _findViewModelFactory.CreateFixedResult(finding, false, RebootRequired)));
        }
    }
}
