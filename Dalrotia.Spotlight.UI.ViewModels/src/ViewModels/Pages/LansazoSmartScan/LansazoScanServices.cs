using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The progress bar of the running scan: it runs at least as long as its configuration asks
    /// and while the scan reports busy.
    /// </summary>
    public interface IScanProgress
    {
        int Percent { get; }

        bool IsBusy { get; }

        void Start(ScanProgressConfiguration configuration, Func<bool> isBusy);
    }

    /// <summary>
    /// The file the malware scan is looking at, as the scanner reports it.
    /// </summary>
    public interface IMalwareScanProgressProvider : IDisposable
    {
        IObservable<string> LastItemScannedFeed { get; }
    }

    /// <summary>
    /// Resolves the findings of the quick check in the scanner service.
    /// </summary>
    public interface IIssuesResolver
    {
        event EventHandler ResolveStarted;

        event EventHandler<SmartScannerResolveFinishedArgs> ResolveFinished;

        void Resolve(IssueType[] issueTypes, string[] issueDetailIdsToExclude);
    }

    /// <summary>
    /// The purchase offered from the advanced step of the quick check.
    /// </summary>
    public interface ILansazoUpsellFlow
    {
        event Action ShowDetails;

        void RunAsync();
    }

    /// <summary>
    /// What the quick check fixed, skipped or found clean, per issue type.
    /// </summary>
    public interface IFixResults
    {
        bool RebootRequired { get; }

        IDictionary<IssueType, (ScanStepState State, ulong Count)> FixedIssues { get; }

        void Reset();

        void Update(ScanStep step);

        void Update(ScanStep step, IssueType[] typesToExclude);

        void Update(ScanStepState state, IEnumerable<Finding> findings, bool rebootRequired, bool freeOnly);

        void Update(ScanStepState state, IEnumerable<Finding> findings, bool rebootRequired, IssueType[] typesToExclude, bool freeOnly);
    }

    /// <summary>
    /// Builds the rows of the quick check's result page.
    /// </summary>
    public interface IFixResultEntryFactory
    {
        FixResultEntryViewModel Create(ScanStepState state, IssueType issueType, ulong count);

        FixResultEntryViewModel CreateUnavailable();
    }
}
