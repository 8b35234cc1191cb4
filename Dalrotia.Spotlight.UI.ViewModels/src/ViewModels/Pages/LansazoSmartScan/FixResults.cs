/*
 * Tracks the result of a smart-scan fix for each issue type and turns each result into a localized
 * summary line. FixResults keeps one (state, count) pair per issue type in a concurrent
 * dictionary. Reset seeds every pair as Good with 0. Scan steps then change only the state, while
 * findings set both the state and a count. A reboot flag stays set once requested.
 * FixResultEntryFactory builds FixResultEntryViewModel items from such pairs. Each item builds its
 * resource key from the issue type, the state and the count, and formats it with the count.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// Exported under IFixResultEntryFactory; the factory only hands its injected telemetry client
    /// and translator to every entry it builds.
    /// </summary>
    [ExportEx(typeof(IFixResultEntryFactory))]
    public class FixResultEntryFactory : IFixResultEntryFactory
    {
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly ITranslator _translator;

        public FixResultEntryFactory(ITelemetryServiceClient telemetryService, ITranslator translator)
        {
            _telemetryService = telemetryService;
            _translator = translator;
        }

        public FixResultEntryViewModel Create(ScanStepState state, IssueType issueType, ulong count)
        {
            return new FixResultEntryViewModel(state, issueType, count, _telemetryService, _translator);
        }

        public FixResultEntryViewModel CreateUnavailable()
        {
            // The entry from CreateUnavailable keeps the default IssueType and a Count of 0; its
            // Text never reads them because the state is Unavailable.
            return new FixResultEntryViewModel(ScanStepState.Unavailable, _telemetryService, _translator);
        }
    }

    public class FixResultEntryViewModel : ViewModel
    {
        public ScanStepState State { get; }
        public IssueType IssueType { get; }
        public ulong Count { get; }

        /// <summary>
        /// Computed on each read, so it always reflects the current state and translation rather
        /// than a cached string.
        /// </summary>
        public string Text
        {
            get
            {
                if (State == ScanStepState.Unavailable)
                {
                    return GetUnavailableText();
                }

                return GetAvailableText();
            }
        }

        /// <summary>
        /// CreateUnavailable calls this constructor with ScanStepState.Unavailable, so Text takes
        /// the unavailable branch.
        /// </summary>
        public FixResultEntryViewModel(ScanStepState state, ITelemetryServiceClient telemetryService, ITranslator translator)
            : base(telemetryService, translator)
        {
            State = state;
            LanguageDependentProperties.Add(nameof(Text));
        }

        public FixResultEntryViewModel(ScanStepState state, IssueType issueType, ulong count, ITelemetryServiceClient telemetryService, ITranslator translator)
            : base(telemetryService, translator)
        {
            State = state;
            IssueType = issueType;
            Count = count;
            LanguageDependentProperties.Add(nameof(Text));
        }

        /// <summary>
        /// Each array holds the resource suffixes in order: none, fixed, skipped; the index is
        /// chosen in GetAvailableText.
        /// </summary>
        private static readonly List<KeyValuePair<IssueType, string[]>> LocIdMapping =
            new List<KeyValuePair<IssueType, string[]>>
            {
                new KeyValuePair<IssueType, string[]>(IssueType.RegistryIssues, new []{"RegistryNone", "RegistryFixed", "RegistrySkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.JunkFiles, new []{"JunkNone", "JunkFixed", "JunkSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.BrowserCookies, new []{"CookiesNone", "CookiesFixed", "CookiesSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.UnsecureWifi, new []{"WifiNone", "WifiFixed", "WifiSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.Malware, new []{"MalwareNone", "MalwareFixed", "MalwareSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.OutdatedSoftware, new []{"SoftwareNone", "SoftwareFixed", "SoftwareSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.IdentityAssistantInactive, new []{"IdentityNone", "IdentityFixed", "IdentitySkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.StartupIssues, new []{"StartupNone", "StartupFixed", "StartupSkipped"}),
                new KeyValuePair<IssueType, string[]>(IssueType.PrivacySettings, new []{"PrivacyNone", "PrivacyFixed", "PrivacySkipped"})
            };

        /// <summary>
        /// These types use a single text with no 1/More plural variants, and their "none" text
        /// takes no count.
        /// </summary>
        private static readonly List<IssueType> SingularOnlyLocIds =
            new List<IssueType>
            {
                IssueType.JunkFiles, IssueType.UnsecureWifi, IssueType.IdentityAssistantInactive
            };

        /// <summary>
        /// Keys are "LansazoSmartScanFixed" plus a suffix from LocIdMapping, plus "1" or "More" for
        /// types with plural variants. For example, JunkFiles with Count 0 translates
        /// "LansazoSmartScanFixedJunkNone" with no argument.
        /// </summary>
        private string GetAvailableText()
        {
            // Junk counts are bytes shown as a file size; other types show the plain number.
            var formattedCount = IssueType == IssueType.JunkFiles ? new FileSizeConverter().Convert(Count, typeof(object), null, CultureInfo.InvariantCulture)?.ToString() : Count.ToString();

            // A zero count always uses index 0, the none text, whatever the state is.
            if (Count == 0)
            {
                if (!SingularOnlyLocIds.Contains(IssueType))
                {
                    // An issue type missing from LocIdMapping yields a default pair whose null
                    // Value throws here.
                    return Translation.TranslateFormat($"LansazoSmartScanFixed{LocIdMapping.FirstOrDefault(m => m.Key == IssueType).Value[0]}", formattedCount);
                }
                else
                {
                    return Translation.Translate($"LansazoSmartScanFixed{LocIdMapping.FirstOrDefault(m => m.Key == IssueType).Value[0]}");
                }
            }

            // Any state other than Skipped selects the fixed text.
            var statusIndex = State == ScanStepState.Skipped ? 2 : 1;

            // For example, JunkFiles Fixed with a count of 2048 formats
            // "LansazoSmartScanFixedJunkFixed" with the converter's file-size text instead of the
            // number 2048.
            if (SingularOnlyLocIds.Contains(IssueType))
            {
                return Translation.TranslateFormat($"LansazoSmartScanFixed{LocIdMapping.FirstOrDefault(m => m.Key == IssueType).Value[statusIndex]}", formattedCount);
            }
            else
            {
                // Count 1 gives e.g. "LansazoSmartScanFixedRegistryFixed1", and 5 gives
                // "...RegistryFixedMore".
                var postfix = Count > 1 ? "More" : "1";
                return Translation.TranslateFormat($"LansazoSmartScanFixed{LocIdMapping.FirstOrDefault(m => m.Key == IssueType).Value[statusIndex]}{postfix}", formattedCount);
            }
        }

        private string GetUnavailableText()
        {
            // The unavailable text states how many advanced scans a full license would add.
            var potentialTotal = LansazoFindingsDefinitions.GetPotentialIssuesList().Count();
            // The potential-issues count is the only format argument here; Count and IssueType
            // play no part.
            return Translation.TranslateFormat("LansazoSmartScanFixedAdvancedScans", potentialTotal);
        }
    }

    [ExportEx(typeof(IFixResults))]
    public class FixResults : IFixResults
    {
        /// <summary>
        /// Keyed by issue type, so a later result for the same type replaces the earlier one unless
        /// the Skipped rules in AddOrUpdate keep it.
        /// </summary>
        private readonly ConcurrentDictionary<IssueType, (ScanStepState State, ulong Count)> _fixedIssues = 
            new ConcurrentDictionary<IssueType, (ScanStepState, ulong)>();

        public FixResults()
        {
            // Seeding in the constructor means FixedIssues holds an entry for every defined
            // IssueType before any update runs.
            Reset();
        }

        public void Reset()
        {
            // Reset also clears the sticky reboot flag, which otherwise only the findings-based
            // Update can change.
            RebootRequired = false;

            foreach (var i in Enum.GetValues(typeof(IssueType)).OfType<IssueType>())
            {
                // A Good state bypasses the Skipped checks, so Reset always overwrites earlier
                // Fixed or Skipped entries.
                AddOrUpdate(i, ScanStepState.Good, 0);
            }
        }

        public void Update(ScanStep step)
        {
            Update(step, Array.Empty<IssueType>());
        }

        public void Update(ScanStep step, IssueType[] typesToExclude)
        {
            // Every issue type of every scan in the step takes the step's state. For example,
            // Fixed with a stored count of 4 stays at count 4, while Skipped with a stored count
            // of 0 is dropped by AddOrUpdate.
            step.Scans.ForEach(s => 
                s.IssueTypes.Where(t => !typesToExclude.Contains(t))
                    .ForEach(t => AddOrUpdate(t, step.State)));
        }

        public void Update(ScanStepState state, IEnumerable<Finding> findings, bool rebootRequired, bool freeOnly)
        {
            Update(state, findings, rebootRequired, Array.Empty<IssueType>(), freeOnly);
        }

        public void Update(ScanStepState state, IEnumerable<Finding> findings, bool rebootRequired, IssueType[] typesToExclude, bool freeOnly)
        {
            // Sticky: once a call requests a reboot it stays required until Reset.
            if (rebootRequired && !RebootRequired)
            {
                RebootRequired = true;
            }
            // With freeOnly set, f.FreeValue is stored instead of f.Value. When several findings
            // share an issue type, the last one passing the Skipped rules wins.
            findings.Where(f => !typesToExclude.Contains(f.IssueType))
                .ForEach(f => AddOrUpdate(f.IssueType, state, freeOnly ? f.FreeValue : f.Value));
        }

        public bool RebootRequired { get; private set; }
        /// <summary>
        /// Returns the live dictionary itself, so callers see every later update and can also write
        /// to it directly.
        /// </summary>
        public IDictionary<IssueType, (ScanStepState State, ulong Count)> FixedIssues => _fixedIssues;

        /// <summary>
        /// A Skipped result never overwrites a Fixed one and is ignored when its count is zero, so
        /// the order of scan steps cannot hide a fix.
        /// </summary>
        private void AddOrUpdate(IssueType issueType, ScanStepState state, ulong value)
        {
            // For example, Fixed 3 followed by Skipped 5 leaves Fixed 3. Skipped 0 is dropped even
            // when the entry is only Good.
            if (state == ScanStepState.Skipped)
            {
                if (value == 0)
                {
                    return;
                }
                if(_fixedIssues.TryGetValue(issueType, out var existingValue) &&
                   existingValue.Item1 == ScanStepState.Fixed)
                {
                    return;
                }
            }

            // Every other state, including Good, replaces the entry unconditionally, so a later
            // Good overwrites an earlier Fixed.
            _fixedIssues[issueType] = (state, value);
        }

        /// <summary>
        /// Keeps the known count and changes only the state, as scan steps report no counts.
        /// </summary>
        private void AddOrUpdate(IssueType issueType, ScanStepState state)
        {
            // After Reset every defined issue type is present, so this branch normally applies and
            // the existing count is carried over.
            if (_fixedIssues.TryGetValue(issueType, out var existing))
            {
                AddOrUpdate(issueType, state, existing.Item2);
            }
            else
            {
                // Only reached for a type with no entry. With a Skipped state, the zero count
                // makes AddOrUpdate return without storing anything.
                AddOrUpdate(issueType, state, 0);
            }
        }
    }
}
