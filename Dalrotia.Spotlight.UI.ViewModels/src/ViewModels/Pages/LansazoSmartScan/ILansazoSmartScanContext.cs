using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The state of one quick check run that its pages share.
    /// </summary>
    public interface ILansazoSmartScanContext
    {
        event EventHandler LicenseChanged;

        bool IsResolvingAdvanced { get; set; }

        void Initialize();

        IEnumerable<FixResultEntryViewModel> GetFixResultEntries();

        void Resolve(IssueType[] issueTypes);

        void UpdateFindings(IEnumerable<Finding> newFindings);

        void ClearFindings();

        bool IsPaidLicenseFlow();

        bool WasFreeLicenseFlow();

        bool IsRebootRequired();
    }
}
