using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    /// <summary>
    /// The search: started by the service when the page is shown, its progress followed until the
    /// service is idle again. A cancelled search goes back to the file types; a search that found
    /// nothing shows the no-duplicates page.
    /// </summary>
    [Export]
    public class DuplicateFileFinderSearchingViewModel : PerformanceViewModelBase
    {
        private readonly DuplicateFileFinderViewModel _duplicateFinderViewModel;
        private readonly IDuplicateFileFinderServiceClient _service;
        private double _progress;
        private bool _isCanceling;

        public DuplicateFileFinderSearchingViewModel(IDuplicateFileFinderServiceClient duplicateFileFinderService,
                                                     DuplicateFileFinderViewModel duplicateFinderViewModel,
                                                     ITelemetryServiceClient telemetryService,
                                                     ITranslationManager translationManager,
                                                     IViewResolver viewResolver,
                                                     IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _service = duplicateFileFinderService;
            _duplicateFinderViewModel = duplicateFinderViewModel;
        }

        public double Progress
        {
            get => _progress;
            private set
            {
                _progress = value;
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(ProgressTitle));
            }
        }

        public string ProgressTitle => _isCanceling
            ? Translation.Translate("DuplicateFileFinderSearchingCanceling")
            : string.Format(Translation.Translate("DuplicateFileFinderSearchingProgress"), Math.Round(Progress));

        /// <summary>
        /// The duplicate groups of the last search that found any.
        /// </summary>
        public IReadOnlyList<DuplicateFileGroup> DuplicateFiles { get; private set; } = new List<DuplicateFileGroup>();

        public ICommand CancelCommand => GetCommand(
            nameof(CancelCommand),
            () =>
            {
                _isCanceling = true;
                RaisePropertyChanged(nameof(ProgressTitle));
                _service.Cancel();
            });

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            _isCanceling = false;
            Progress = 0;
            _service.ProgressChanged += OnProgressChanged;
            _service.StartScan(new DuplicateFileFinderStartScanArgs());
        }

        private void OnProgressChanged(object sender, DuplicateFileFinderProgressResponseArgs args)
        {
            if (args.Status == EResponse.StatusBusy)
            {
                UiThreadDispatcher.Invoke(() => Progress = args.Progress);
                return;
            }

            // The service reports idle when the search has ended, finished or cancelled.
            if (args.Status != EResponse.Idle)
            {
                return;
            }

            _service.ProgressChanged -= OnProgressChanged;

            if (_isCanceling)
            {
                UiThreadDispatcher.Invoke(() => _duplicateFinderViewModel.SetActivePage<DuplicateFileFinderChooseFileTypesViewModel>());
                return;
            }

            var duplicateFiles = _service.GetDuplicateFiles()?.DuplicateFiles ?? new List<DuplicateFileGroup>();
            UiThreadDispatcher.Invoke(() =>
            {
                Progress = 100;
                DuplicateFiles = duplicateFiles;
                RaisePropertyChanged(nameof(DuplicateFiles));
                if (!duplicateFiles.Any())
                {
                    _duplicateFinderViewModel.SetActivePage<DuplicateFileFinderNoDuplicatesViewModel>();
                }
            });
        }
    }
}
