using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The findings part of the quick check's progress page, set up for the step whose issues it
    /// shows.
    /// </summary>
    [ExportEx]
    public class LansazoSmartScanResultCategoriesViewModel : ViewModel
    {
        private LansazoScanStepType _stepType;

        public LansazoSmartScanResultCategoriesViewModel(ITelemetryServiceClient telemetryService, ITranslator translator)
            : base(telemetryService, translator)
        {
        }

        public LansazoScanStepType StepType
        {
            get => _stepType;
            private set => SetProperty(ref _stepType, value);
        }

        public void Initialize(LansazoScanStepType stepType)
        {
            StepType = stepType;
        }
    }
}
