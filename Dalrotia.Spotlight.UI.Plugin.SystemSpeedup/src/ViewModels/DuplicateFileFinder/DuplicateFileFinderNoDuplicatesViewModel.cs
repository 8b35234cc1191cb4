using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    /// <summary>
    /// Shown when a search found no duplicates; Ok starts over at the folder choice.
    /// </summary>
    [Export]
    public class DuplicateFileFinderNoDuplicatesViewModel : PerformanceViewModelBase
    {
        private readonly DuplicateFileFinderViewModel _duplicateFinderViewModel;

        public DuplicateFileFinderNoDuplicatesViewModel(DuplicateFileFinderViewModel duplicateFinderViewModel,
                                                        ITelemetryServiceClient telemetryService,
                                                        ITranslationManager translationManager,
                                                        IViewResolver viewResolver,
                                                        IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _duplicateFinderViewModel = duplicateFinderViewModel;
        }

        public string Title => Translation.Translate("DuplicateFileFinderNoDuplicatesTitle");

        public ICommand OkCommand => GetCommand(
            nameof(OkCommand),
            () => _duplicateFinderViewModel.SetActivePage<DuplicateFileFinderChooseFoldersViewModel>());
    }
}
