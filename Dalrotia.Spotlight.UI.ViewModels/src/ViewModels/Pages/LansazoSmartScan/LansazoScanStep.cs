using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The steps of the quick check: the free scans, then the advanced (paid) one.
    /// </summary>
    public enum LansazoScanStepType
    {
        None,
        Malware,
        Performance,
        Advanced,
        VerifyFiles,
        SafetyNetwork,
        WindowsUpdates,
        AutomationRules,
        DiskSpace,
        InstalledProgram,
        AddOns,
        DigitalFootprint,
        Startup,
        LockdownAdvancedSecurityCheck,
        SecureBrowserCheck,
        VerifyPublisher,
        VpnCheck
    }

    /// <summary>
    /// The state a quick check step shows: not started, running, its outcome, or what the user
    /// did with its findings.
    /// </summary>
    public enum ScanStepState
    {
        Unknown,
        Idle = Unknown,
        Scanning,
        Good,
        WarningIssues,
        Risk,
        HighRisk,
        Infected,
        Unavailable,
        Fixing,
        Fixed,
        Skipped
    }

    /// <summary>
    /// One step of the quick check, made of the scans it runs one after the other. A step made
    /// from its type runs one scan over the issue types LansazoScanStepMapping lists for it.
    /// </summary>
    public class ScanStep : BindableBase
    {
        private ScanStepState _state;

        public ScanStep(LansazoScanStepType scanStepType, IEnumerable<ScanInfo> scans)
        {
            ScanStepType = scanStepType;
            Scans = scans.ToList();
        }

        public ScanStep(LansazoScanStepType scanStepType, string headerLocId, string warningTextLocId, string warningDescriptionLocId)
            : this(scanStepType, new[]
            {
                new ScanInfo(LansazoScanStepMapping.GetAllIssueTypes(scanStepType), new ScanProgressConfiguration())
                {
                    ScanTextLocId = headerLocId
                }
            })
        {
            HeaderLocId = headerLocId;
            WarningTextLocId = warningTextLocId;
            WarningDescriptionLocId = warningDescriptionLocId;
        }

        public LansazoScanStepType ScanStepType { get; }

        public string HeaderLocId { get; }

        public string WarningTextLocId { get; }

        public string WarningDescriptionLocId { get; }

        public IList<ScanInfo> Scans { get; }

        public ScanStepState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Makes the scan texts be read again after a language change.
        /// </summary>
        public void RefreshLoc()
        {
            Scans.ForEach(scan => scan.RefreshLoc());
        }
    }

    /// <summary>
    /// One scan of a step: the issue types it waits for, how its progress bar runs, and its text.
    /// </summary>
    public class ScanInfo : BindableBase
    {
        private string _scanTextLocId;

        public ScanInfo(IEnumerable<IssueType> issueTypes, ScanProgressConfiguration progressConfiguration)
        {
            IssueTypes = issueTypes.ToList();
            ProgressConfiguration = progressConfiguration;
        }

        public IReadOnlyCollection<IssueType> IssueTypes { get; }

        public ScanProgressConfiguration ProgressConfiguration { get; }

        public string ScanTextLocId
        {
            get => _scanTextLocId;
            set
            {
                if (SetProperty(ref _scanTextLocId, value))
                {
                    RaisePropertyChanged(nameof(ScanText));
                }
            }
        }

        public string ScanText => string.IsNullOrEmpty(ScanTextLocId) ? string.Empty : TranslationManager.Instance.Translate(ScanTextLocId);

        public void RefreshLoc()
        {
            RaisePropertyChanged(nameof(ScanText));
        }
    }

    /// <summary>
    /// The details one issue type of a step found.
    /// </summary>
    public class ScanResult
    {
        public ScanResult(IssueType type, IEnumerable<IIssueDetail> details)
        {
            Type = type;
            Details = details.ToList();
        }

        public IssueType Type { get; }

        public IReadOnlyList<IIssueDetail> Details { get; }

        public bool HasFindings => Details.Any();
    }
}
