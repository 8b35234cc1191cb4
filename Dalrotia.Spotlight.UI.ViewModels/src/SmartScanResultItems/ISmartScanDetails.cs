namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Issues;

    /// <summary>
    /// One detail row of a finding, as the detail store keys it.
    /// </summary>
    public interface IScanIssueDetail
    {
        IssueType IssueType { get; }
        string Id { get; }
        ulong Size { get; }
        ulong Count { get; }
    }

    /// <summary>
    /// Which details of the findings are included in the fix and which are excluded.
    /// </summary>
    public interface ISmartScanDetails
    {
        void AnnounceDetail(IScanIssueDetail detail);
        void ExcludeDetailExplicitly(IScanIssueDetail detail);
        void IncludeDetailExplicitly(IScanIssueDetail detail);
        bool IsDetailExcluded(IScanIssueDetail detail);
        IEnumerable<IScanIssueDetail> IncludedDetails(IssueType issueType);
        IEnumerable<IScanIssueDetail> ExcludedDetails(IssueType issueType);
    }

    /// <summary>
    /// The detail store as the result uses it when a whole type is included or excluded.
    /// </summary>
    internal interface ISmartScanDetailsInternal
    {
        void Clear();
        void ExcludeByType(IssueType issueType);
        IEnumerable<IScanIssueDetail> ExcludedDetails(IssueType issueType);
        ulong ExcludedValue(IssueType issueType);
        void IncludeByType(IssueType issueType);
    }
}
