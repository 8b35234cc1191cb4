/*
 * Creates the finding view models used by scan, fix and potential-result screens. The experiment
 * flag is read once in the constructor and decides whether CreateScanResult returns the plain
 * ScanFindingViewModel or the LansazoScanFindingViewModel subclass. The scan result is held
 * lazily, and its Value is read at each create call rather than at construction. The Lansazo
 * context is passed on still lazy, so it is resolved only when a Lansazo view model first needs
 * it. Fixed and potential results are built the same way whether or not the experiment is active.
 */
using DryIocAttributes;
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.Localization;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    [ExportEx(typeof(IFindingViewModelFactory))]
    internal class FindingViewModelFactory : IFindingViewModelFactory
    {
        /// <summary>
        /// Resolved on the first create call, not when the factory is built.
        /// </summary>
        private readonly Lazy<ISmartScanResult> _smartScanResult;
        private readonly Lazy<ILansazoSmartScanContext> _lansazoSmartScanContext;
        private readonly IFileSizeLocalizer _fileSizeLocalizer;
        private readonly ITelemetryServiceClient _telemetry;
        private readonly ITranslator _translator;
        private readonly ILansazoScanStepProvider _lansazoScanStepProvider;
        private readonly IColorSchemeSelector _colorSchemeSelector;
        private readonly IAppResources _appResources;
        private readonly bool _isLansazo;

        public FindingViewModelFactory(Lazy<ISmartScanResult> smartScanResult,
            Lazy<ILansazoSmartScanContext> lansazoSmartScanContext,
            IFileSizeLocalizer fileSizeLocalizer,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            ILansazoScanStepProvider lansazoScanStepProvider,
            IColorSchemeSelector colorSchemeSelector,
            ILansazoSmartScanExperiment lansazoSmartScanExperiment,
            IAppResources appResources)
        {
            _smartScanResult = smartScanResult;
            _lansazoSmartScanContext = lansazoSmartScanContext;
            _fileSizeLocalizer = fileSizeLocalizer;
            _telemetry = telemetry;
            _translator = translator;
            _lansazoScanStepProvider = lansazoScanStepProvider;
            _colorSchemeSelector = colorSchemeSelector;
            _appResources = appResources;
            // This is a snapshot; a later change to IsActive does not affect this factory
            // instance.
            _isLansazo = lansazoSmartScanExperiment.IsActive;
        }

        public ScanFindingViewModel CreateScanResult(Finding finding, bool isVisibleInScanResults)
        {
            if (!_isLansazo)
            {
                // Non-experiment path, with no color-scheme or resource dependencies.
                return new ScanFindingViewModel(finding, isVisibleInScanResults, _smartScanResult.Value, _fileSizeLocalizer, _telemetry, _translator);
            }

            // The context stays Lazy here; the view model reads it only when it computes its
            // free-versus-paid mode.
            return new LansazoScanFindingViewModel(finding, isVisibleInScanResults, _smartScanResult.Value, _fileSizeLocalizer,
                _lansazoSmartScanContext, _telemetry, _translator,
                _colorSchemeSelector, _appResources);
        }

        public FixedFindingViewModel CreateFixedResult(Finding finding, bool isFixed, bool rebootRequired)
        {
            // Ignores the experiment flag.
            return new FixedFindingViewModel(finding, isFixed, rebootRequired, _smartScanResult.Value, _fileSizeLocalizer, _telemetry, _translator);
        }

        public LansazoPotentialFindingViewModel CreatePotentialResult(IssueType issueType)
        {
            // Built from the issue type alone, with no Finding and no scan result.
            return new LansazoPotentialFindingViewModel(issueType, _telemetry, _translator);
        }
    }
}
