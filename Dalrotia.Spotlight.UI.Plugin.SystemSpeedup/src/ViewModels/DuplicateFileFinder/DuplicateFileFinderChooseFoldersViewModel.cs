using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    /// <summary>
    /// First page of the duplicate finder: the folders to search, the stored ones or the known
    /// folders, plus folders the user drops on the list.
    /// </summary>
    [Export]
    public class DuplicateFileFinderChooseFoldersViewModel : PerformanceViewModelBase
    {
        private readonly DuplicateFileFinderViewModel _duplicateFinderViewModel;
        private readonly IDuplicateFileFinderServiceClient _service;
        private readonly INavigationService _navigationService;

        public DuplicateFileFinderChooseFoldersViewModel(IDuplicateFileFinderServiceClient duplicateFileFinderService,
                                                         DuplicateFileFinderViewModel duplicateFinderViewModel,
                                                         INavigationService navigationService,
                                                         ITelemetryServiceClient telemetryService,
                                                         ITranslationManager translationManager,
                                                         IViewResolver viewResolver,
                                                         IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _service = duplicateFileFinderService;
            _duplicateFinderViewModel = duplicateFinderViewModel;
            _navigationService = navigationService;
        }

        public List<PathSelectionItem> Folders { get; } = new List<PathSelectionItem>();

        /// <summary>
        /// Only folders that exist are searched.
        /// </summary>
        public bool AnySelected => Folders.Any(folder => folder.IsChecked && folder.Exists);

        public bool SelectAll
        {
            get => Folders.All(folder => folder.IsChecked);
            set
            {
                Folders.ForEach(folder => folder.IsChecked = value);
                RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Stores the folders (the file types stay as stored) and goes on to the file types.
        /// </summary>
        public ICommand NextCommand => GetCommand(
            nameof(NextCommand),
            () =>
            {
                _service.SaveSettings(new DuplicateFileFinderSettingsArgs { SearchPaths = Folders.ToList() });
                _duplicateFinderViewModel.SetActivePage<DuplicateFileFinderChooseFileTypesViewModel>();
            },
            () => AnySelected);

        public ICommand BackCommand => GetCommand(
            nameof(BackCommand),
            () => _navigationService.NavigateTo<PerformanceTilesViewModel>());

        /// <summary>
        /// Adds the dropped folders that are not listed yet, checked; dropped files are ignored.
        /// </summary>
        public void AddItems(string[] paths)
        {
            foreach (var path in paths.Where(Directory.Exists))
            {
                if (Folders.Any(folder => string.Equals(folder.Path, path, System.StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                Folders.Add(new PathSelectionItem { Path = path, IsChecked = true, Exists = true });
            }

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// The list is read again from the service on every show.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            Folders.Clear();
            var searchPaths = _service.LoadSettings()?.SearchPaths;
            if (searchPaths != null)
            {
                Folders.AddRange(searchPaths);
            }

            RaisePropertyChanged(null);

            base.OnShowView(previousViewModel);
        }
    }
}
