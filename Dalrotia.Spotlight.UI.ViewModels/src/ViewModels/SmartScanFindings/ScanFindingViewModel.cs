/*
 * Binds one scan-result row to the shared ISmartScanResult. The row has a tri-state check box, a
 * command that selects this finding's items, and a label that switches to a partial-selection
 * wording when some items are excluded. Exclusion state lives in the scan result, not in this view
 * model. So the constructor subscribes to ExclusionsChanged and re-raises every property whenever
 * any exclusion changes. Selected and excluded amounts are read fresh from the scan result on each
 * access.
 */
using DryIocAttributes;
using System;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    [ExportEx]
    public class ScanFindingViewModel : FindingViewModelBase
    {
        private const string PartialSelectionSuffix = "PartialSelection";

        private readonly FindingsDefinitions _findingsDefinitions;
        private readonly ISmartScanResult _smartScanResult;
        private readonly IFileSizeLocalizer _fileSizeLocalizer;

        public ScanFindingViewModel(Finding finding, bool isVisibleInScanResults, ISmartScanResult smartScanResult,
            IFileSizeLocalizer fileSizeLocalizer, ITelemetryServiceClient telemetry, ITranslator translator)
            : base(finding, fileSizeLocalizer, telemetry, translator)
        {
            _findingsDefinitions = new FindingsDefinitions();
            _smartScanResult = smartScanResult;
            _fileSizeLocalizer = fileSizeLocalizer;
            // Any exclusion change can alter ExcludedValue, SelectedValue, IsChecked and Label, so
            // all properties are re-raised rather than a chosen few.
            _smartScanResult.ExclusionsChanged += RaiseAllPropertiesChanged;
            IsVisibleInScanResults = isVisibleInScanResults;
        }

        /// <summary>
        /// The command can run only when the finding has a nonzero Value.
        /// </summary>
        public ICommand Command => GetCommand(nameof(Command),
            () => { _smartScanResult.SelectFindings(IssueType); },
            () => Value != 0);

        public ulong ExcludedValue => _smartScanResult.ExcludedValue(IssueType);

        public ulong SelectedValue => _smartScanResult.SelectedValue(IssueType);

        public bool IsVisibleInScanResults { get; }

        public bool? IsChecked
        {
            // Gives false when the whole finding is excluded, null (indeterminate) when only some
            // of its details are excluded, and true otherwise.
            get { return _smartScanResult.IsFindingExcluded(IssueType) ? false : PartialState(); bool? PartialState() => _smartScanResult.Details.ExcludedDetails(IssueType).Any() ? (bool?)null : true; }
            set
            {
                // Only true includes the finding; false and null both exclude it explicitly.
                if (value == true)
                {
                    _smartScanResult.IncludeFindingExplicitly(IssueType);
                }
                else
                {
                    _smartScanResult.ExcludeFindingExplicitly(IssueType);
                }
            }
        }

        protected override string LookupTranslation()
        {
            var categoryNameLocId = _findingsDefinitions.GetCategoryNameLocId(IssueType);

            // With nothing excluded, the plain count label with the full formatted value is used.
            if (ExcludedValue == 0)
            {
                return Translation.TranslateFormat(Pluralize(categoryNameLocId, Value), FormatValue());
            }

            var value = SelectedValue;
            // A selected value of 0 is passed as MaxValue so Pluralize yields "More" instead of
            // "0". For example, selected 0 gives prefix + "PartialSelectionMore", and selected 1
            // gives "...PartialSelection1".
            var locId = Pluralize(categoryNameLocId + PartialSelectionSuffix, value == 0 ? ulong.MaxValue : value);

            // The zero-size form gets the raw selected count; the regular form gets it formatted
            // as a size or a count, followed by the full formatted value.
            return _smartScanResult.SizeIsZero(IssueType)
                ? Translation.TranslateFormat(locId + "ZeroSize", value, FormatValue())
                : Translation.TranslateFormat(locId, FormatSelectedValue(value), FormatValue());
        }

        protected string FormatSelectedValue(ulong value)
        {
            // Uses the same size-or-count rule as FormatValue, applied to an arbitrary amount.
            return SizeIssueTypes.Contains(IssueType)
                ? _fileSizeLocalizer.ToLocalizedSize(value)
                : value.ToString();
        }
    }
}
