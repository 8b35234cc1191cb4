/*
 * Serves as the common base for the view model of one scan finding. It fixes the finding's
 * category once in the constructor. It derives severity flags from the finding's Value and
 * Severity, and builds the localized description from FindingsDefinitions ids. Subclasses supply
 * Label through LookupTranslation. Label, Description and CategoryName are added to
 * LanguageDependentProperties, the base view model's list of properties that depend on the current
 * language.
 */
using DryIocAttributes;
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    [ExportEx]
    public abstract class FindingViewModelBase : ViewModel
    {
        private readonly IFileSizeLocalizer _fileSizeLocalizer;
        private readonly Finding _finding;

        /// <summary>
        /// Only ClutterWasted values are formatted as localized file sizes; every other type is
        /// shown as a plain count.
        /// </summary>
        protected IssueType[] SizeIssueTypes { get; } = {IssueType.ClutterWasted};

        protected FindingViewModelBase(Finding finding, IFileSizeLocalizer fileSizeLocalizer,
            ITelemetryServiceClient telemetryService, ITranslator translator) : base(telemetryService, translator, null)
        {
            _fileSizeLocalizer = fileSizeLocalizer;
            _finding = finding;
            // Types absent from the category table get IssueCategory.Unknown.
            IssueCategory = FindingsDefinitions.GetCategoryOf(finding.IssueType);
            LanguageDependentProperties.AddRange(new[]
            {
                nameof(Label),
                nameof(Description),
                nameof(CategoryName)
            });
        }

        /// <summary>
        /// The key is the prefix plus the enum name; for example, Threats gives
        /// "SmartscanResultsTitleThreats", and the translation is upper-cased.
        /// </summary>
        public string CategoryName => Translation.Translate("SmartscanResultsTitle" + IssueCategory).ToUpper();
        public IssueCategory IssueCategory { get; }
        public string AutomationId => _finding.IssueType.ToString();
        public IssueType IssueType => _finding.IssueType;
        public ulong Value => _finding.Value;
        public ulong FreeValue => _finding.FreeValue;

        public virtual Severity State
        {
            get
            {
                // A zero Value forces OK, whatever severity the finding reports.
                if (_finding.Value == 0)
                {
                    return Severity.OK;
                }

                return _finding.Severity;
            }
        }

        public virtual bool Critical => State == Severity.Critical;

        public virtual bool Warning => State == Severity.Warning;

        public virtual bool Ok => State == Severity.OK;

        public string Label => LookupTranslation();
        /// <summary>
        /// GetCategoryDescriptionLocId throws for types missing from its table.
        /// </summary>
        public string Description => Translation.TranslateFormat(FindingsDefinitions.GetCategoryDescriptionLocId(_finding.IssueType), FormatValue());

        protected string FormatValue(bool freeOnly = false)
        {
            // freeOnly switches the shown number from Value to FreeValue; the size-or-count choice
            // is the same either way.
            return SizeIssueTypes.Contains(_finding.IssueType)
                ? _fileSizeLocalizer.ToLocalizedSize(freeOnly ? _finding.FreeValue : _finding.Value)
                : (freeOnly ? _finding.FreeValue : _finding.Value).ToString();
        }

        protected static string Pluralize(string locId, ulong value)
        {
            // Appends the count for 0 or 1 and "More" for anything larger, e.g. ("X", 0) gives
            // "X0", ("X", 1) gives "X1" and ("X", 5) gives "XMore".
            return locId + (value > 1 ? "More" : value.ToString());
        }
        protected abstract string LookupTranslation();
    }
}
