/*
 * Shows one finding after a fix attempt. A fixed finding always reports Ok and never Critical or
 * Warning; an unfixed one keeps the base severity. The label picks one of four key forms from the
 * name id: the plain count form when unfixed, "Done" when fixed, "DoneReboot" for a Performance
 * finding that needs a reboot, and a "ZeroSize" form when nothing was counted and the scan reports
 * zero size, which falls back to the number of selected items.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    [ExportEx]
    public class FixedFindingViewModel : FindingViewModelBase
    {
        private readonly ISmartScanResult _smartScanResult;
        private readonly bool _isFixed;
        private readonly FindingsDefinitions _findingsDefinitions = new FindingsDefinitions();

        public FixedFindingViewModel(Finding finding, bool isFixed, bool rebootRequired, ISmartScanResult smartScanResult,
            IFileSizeLocalizer fileSizeLocalizer, ITelemetryServiceClient telemetry, ITranslator translator)
            : base(finding, fileSizeLocalizer, telemetry, translator)
        {
            _smartScanResult = smartScanResult;
            _isFixed = isFixed;
            RebootRequired = rebootRequired;
        }

        public bool RebootRequired { get; }

        /// <summary>
        /// _isFixed overrides the base flags, so a fixed Critical finding shows as Ok.
        /// </summary>
        public override bool Critical => !_isFixed && base.Critical;
        public override bool Warning => !_isFixed && State == Severity.Warning;
        public override bool Ok => _isFixed || base.Ok;

        private ulong SelectedValue => _smartScanResult.SelectedValue(IssueType);

        protected override string LookupTranslation()
        {
            var categoryNameLocId = _findingsDefinitions.GetCategoryNameLocId(IssueType);

            if (!_isFixed)
            {
                return Translation.TranslateFormat(Pluralize(categoryNameLocId, Value), FormatValue());
            }

            // The reboot wording applies only to Performance findings; every other type ignores
            // RebootRequired.
            var extraReboot = IssueType == IssueType.Performance && RebootRequired ? "Reboot" : string.Empty;
            var locIdPrefix = categoryNameLocId + "Done" + extraReboot;

            // A nonzero Value, or a size the scan does not report as zero, uses the regular count
            // form with the formatted value.
            if (Value != 0 || !_smartScanResult.SizeIsZero(IssueType))
            {
                return Translation.TranslateFormat(Pluralize(locIdPrefix, Value), FormatValue());
            }

            var selectedValue = SelectedValue;
            // Example: with Value 0, a zero size and 2 selected items, the key is prefix + "Done"
            // + "More" + "ZeroSize", formatted with the raw count 2.
            return Translation.TranslateFormat(Pluralize(locIdPrefix, selectedValue) + "ZeroSize", selectedValue);
        }
    }
}
