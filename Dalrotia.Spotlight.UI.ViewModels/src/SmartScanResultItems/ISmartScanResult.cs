namespace Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems
{
    using System;
    using System.Collections.Generic;
    using Dalrotia.Spotlight.Common.Interface.Issues;
    using ViewModels.SmartScanFindings;

    /// <summary>
    /// The findings of the last smart scan and which of them the user selected for fixing.
    /// </summary>
    public interface ISmartScanResult
    {
        event Action ExclusionsChanged;
        event Action<IssueType> FindingsSelected;
        event EventHandler FindingsChanged;

        IEnumerable<ScanFindingViewModel> AllFindings { get; }
        ISmartScanDetails Details { get; }
        IEnumerable<ScanFindingViewModel> FindingsSelectedForFixing { get; }
        IEnumerable<string> IssuesToExclude { get; }
        IEnumerable<IssueType> IssueTypesToResolve { get; }
        IEnumerable<Prerequisite> PrerequisitesSelectedForFixing { get; }

        void Clear();
        ulong ExcludedValue(IssueType issueType);
        ulong SelectedValue(IssueType issueType);
        bool SizeIsZero(IssueType finding);
        void ExcludeFindingExplicitly(IssueType issueType);
        void IncludeFindingExplicitly(IssueType issueType);
        bool IsFindingExcluded(IssueType issueType);
        void SelectFindings(IssueType issueType);
        void UpdateFindings(IEnumerable<Finding> newFindings);
        void UpdatePrerequisites(IEnumerable<Prerequisite> newPrerequisites);
        void UpdateScanDate();
    }

    /// <summary>
    /// What the detail store tells the result when details change the exclusion of a whole type.
    /// </summary>
    internal interface ISmartScanResultInternal
    {
        void ExcludeFinding(IssueType issueType, bool partially);
        void IncludeFinding(IssueType issueType);
        bool IsFindingExcluded(IssueType issueType);
    }
}
