using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details
{
    /// <summary>
    /// Opens the details page of a finding.
    /// </summary>
    public interface ISmartScanResultDetails
    {
        void Show(IssueType issueType, DetailsSource source);
    }

    /// <summary>
    /// A details page for the issue types it supports.
    /// </summary>
    public interface ISmartScanResultDetailsViewModel
    {
        bool Supports(IssueType issueType);
        void Show(IssueType issueType, DetailsSource source);
    }

    /// <summary>
    /// The details page used for issue types no other details page supports.
    /// </summary>
    public interface IDefaultSmartScanResultDetailsViewModel : ISmartScanResultDetailsViewModel
    {
    }
}
