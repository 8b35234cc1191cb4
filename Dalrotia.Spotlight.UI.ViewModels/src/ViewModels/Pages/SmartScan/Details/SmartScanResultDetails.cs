/*
 * Opens the details page for a SmartScan issue type. It hands the request to the first injected
 * details view model that supports that type, or to a newly created default details view model
 * when none does.
 */
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details
{
    [ExportEx(typeof(ISmartScanResultDetails))]
    internal class SmartScanResultDetails : ISmartScanResultDetails
    {
        private readonly ICollection<ISmartScanResultDetailsViewModel> _detailsViewModels;
        private readonly IFactory<IDefaultSmartScanResultDetailsViewModel> _defaultDetailsViewModelFactory;

        public SmartScanResultDetails(ICollection<ISmartScanResultDetailsViewModel> detailsViewModels, IFactory<IDefaultSmartScanResultDetailsViewModel> defaultDetailsViewModelFactory)
        {
            _defaultDetailsViewModelFactory = defaultDetailsViewModelFactory;
            _detailsViewModels = detailsViewModels;
        }

        public void Show(IssueType issueType, DetailsSource source)
        {
            // Candidates are tried in the order of the injected collection, so when several
            // support the type, the earliest wins. The default is created only when no candidate
            // matches.
            _detailsViewModels.FirstOrNone(model => model.Supports(issueType)).ValueOr(() => _defaultDetailsViewModelFactory.Create()).Show(issueType, source);
        }
    }
}
