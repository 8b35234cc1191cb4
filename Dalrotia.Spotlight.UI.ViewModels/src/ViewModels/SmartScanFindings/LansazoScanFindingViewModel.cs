/*
 * Extends the scan finding view model for the Lansazo scan flow with fix-progress tracking and
 * free-versus-paid display. FixingProgress drives State: -1 means idle, 0 to 99 mean Pending, and
 * 100 means OK. When the license flow is not paid, the row shows only FreeValue, and the part of
 * Value outside FreeValue is treated as always excluded when selections are computed. The label
 * and the selection texts are rebuilt from LansazoFindingsDefinitions ids, and the FixingProgress
 * setter raises change notifications for every property that depends on progress.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    public class LansazoScanFindingViewModel : ScanFindingViewModel
    {
        private readonly Lazy<ILansazoSmartScanContext> _lansazoSmartScanContext;
        private readonly IAppResources _appResources;

        public string CategorySelectionText => GetCategorySelectionText();

        public string SubcategoriesSelectionText => GetSubcategoriesSelectionText();

        public LansazoScanFindingViewModel(Finding finding, bool isVisibleInScanResults, ISmartScanResult smartScanResult,
            IFileSizeLocalizer fileSizeLocalizer, Lazy<ILansazoSmartScanContext> lansazoSmartScanContext,
            ITelemetryServiceClient telemetry, ITranslator translator,
            IColorSchemeSelector colorSchemeSelector,
            IAppResources appResources)
            : base(finding, isVisibleInScanResults, smartScanResult, fileSizeLocalizer, telemetry, translator)
        {
            _lansazoSmartScanContext = lansazoSmartScanContext;
            _appResources = appResources;
            // Re-raises IssueType on a color-scheme switch so bindings keyed on IssueType refresh.
            colorSchemeSelector.ColorSchemeChanged += (sender, scheme) => RaisePropertyChanged(nameof(IssueType));
            LanguageDependentProperties.AddRange(new[]
            {
                nameof(CategorySelectionText),
                nameof(SubcategoriesSelectionText)
            });
        }

        private readonly LansazoFindingsDefinitions _findingsDefinitions = new LansazoFindingsDefinitions();
        /// <summary>
        /// -1 is the idle value, below the 0 to 100 progress range.
        /// </summary>
        private int _fixingProgress = -1;

        public override Severity State
        {
            get
            {
                // The order of checks matters: 100 must be tested before >= 0, or a finished fix
                // would read as Pending.
                if (FixingProgress == 100)
                {
                    return Severity.OK;
                }

                if (FixingProgress >= 0)
                {
                    return Severity.Pending;
                }

                // In the free flow a finding whose FreeValue is zero reads as OK even when Value
                // is nonzero.
                if ((FreeOnly ? FreeValue : Value) == 0)
                {
                    return Severity.OK;
                }

                return base.State;
            }
        }

        public int FixingProgress
        {
            get => _fixingProgress;
            set
            {
                // There is no equality check, so every assignment raises all six notifications,
                // even for the same value.
                _fixingProgress = value;
                RaisePropertyChanged(nameof(State));
                RaisePropertyChanged(nameof(ShowStatusIcon));
                RaisePropertyChanged(nameof(IsFixing));
                RaisePropertyChanged(nameof(Label));
                RaisePropertyChanged(nameof(LabelBrush));
                RaisePropertyChanged(nameof(CategorySelectionText));
            }
        }

        public bool ShowStatusIcon => State != Severity.Pending;

        public bool IsFixing => State == Severity.Pending;

        /// <summary>
        /// Any state other than Warning, including OK and Pending, picks the bad-state brush.
        /// </summary>
        public SolidColorBrush LabelBrush => _appResources.TryFindOrDefault<SolidColorBrush>(State == Severity.Warning ? "TextWarningStateBrush" : "TextBadStateBrush");

        protected override string LookupTranslation()
        {
            return GetCategoryText();
        }

        /// <summary>
        /// Reading this resolves the Lazy context on first use.
        /// </summary>
        private bool FreeOnly => !_lansazoSmartScanContext.Value.IsPaidLicenseFlow();

        private ulong DisplayValue => FreeOnly ? FreeValue : Value;

        private string FormattedValue => FormatValue(FreeOnly);

        /// <summary>
        /// Expects Value to be at least FreeValue, since this is ulong subtraction. For example,
        /// Value 10 and FreeValue 7 give 3, and the paid flow gives 0.
        /// </summary>
        private ulong AlwaysExcludedValue => FreeOnly ? Value - FreeValue : 0;

        /// <summary>
        /// Example: with SelectedValue 8 and 3 always excluded, the result is 5. A SelectedValue of
        /// 0 returns 0 directly, without subtracting.
        /// </summary>
        private ulong FreeSelectedValue => SelectedValue == 0 ? 0 : SelectedValue - AlwaysExcludedValue;

        private string GetCategoryText()
        {
            var categoryNameLocId = _findingsDefinitions.GetCategoryNameLocId(IssueType);

            // The Pending text uses string.Format with the progress percentage inserted into the
            // "Fixing" key's translation.
            if (State == Severity.Pending)
            {
                return string.Format(Translation.Translate(categoryNameLocId + "Fixing"), FixingProgress);
            }

            // FixingProgress 100 also makes State OK, so this check must come before the generic
            // OK branch to pick the "0" key instead of "Ok".
            if (FixingProgress == 100)
            {
                return Translation.Translate(categoryNameLocId + 0);
            }

            if (State == Severity.OK)
            {
                return Translation.TranslateFormat(categoryNameLocId + "Ok");
            }

            switch (IssueType)
            {
                case IssueType.ClutterWasted:
                    // ClutterWasted has separate Free and Pro wordings, both formatted with the
                    // size for the current mode.
                    return Translation.TranslateFormat(categoryNameLocId + (FreeOnly ? "Free" : "Pro"),
                        FormattedValue);
                case IssueType.VulnerableBrowser:
                // These two types show a fixed text with no number.
                case IssueType.StoragePerformance:
                    return Translation.Translate(categoryNameLocId);
                default:
                    // Pluralize uses the mode's count (FreeValue or Value), so the free and paid
                    // flows can pick different plural keys.
                    return Translation.TranslateFormat(Pluralize(categoryNameLocId, DisplayValue), FormattedValue);
            }
        }

        private string GetCategorySelectionText()
        {
            // OK rows, including finished fixes, show no selection text.
            if (State == Severity.OK)
            {
                return string.Empty;
            }

            // Whether anything is excluded selects the id, and for a fully selected finding the
            // text is untranslated-format with no arguments.
            var categoryNameLocId = _findingsDefinitions.GetSelectionLocId(IssueType, ExcludedValue == 0);
            if (ExcludedValue == 0)
            {
                return Translation.Translate(categoryNameLocId);
            }

            // The partial-selection text receives the selected amount net of always-excluded
            // items, then the total for the current mode.
            return Translation.TranslateFormat(categoryNameLocId,
                FormatSelectedValue(FreeSelectedValue),
                FormattedValue);
        }

        private string GetSubcategoriesSelectionText()
        {
            var subCatLocId = _findingsDefinitions.GetSubCatSelectionLocId(IssueType);

            // Types with no subcategory id show nothing.
            if (string.IsNullOrEmpty(subCatLocId))
            {
                return string.Empty;
            }

            return Translation.TranslateFormat(subCatLocId,
                FormatSelectedValue(FreeSelectedValue),
                FormattedValue);
        }
    }
}
