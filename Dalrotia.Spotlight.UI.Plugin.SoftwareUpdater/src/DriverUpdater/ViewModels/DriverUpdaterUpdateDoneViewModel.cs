/*
 * Shows the outcome after a batch driver update. The caller sets DriverUpdateResult and
 * OutdatedDriverCountBeforeUpdate, and SuccessText compares the summed successful counts with that
 * earlier total. DetailsCommand hands the results back to the proxy view model and opens the
 * result view. Finished is true only between showing this page and starting to hide it.
 */
namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
    using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.Resources;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
    using DryIocAttributes;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    [ExportEx]
    public class DriverUpdaterUpdateDoneViewModel : DriverUpdaterViewModelBase
    {
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;
        private readonly INavigationService _navigationService;
        private bool _finished;

        public DriverUpdaterUpdateDoneViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            INavigationService navigationService,
            IViewResolver viewResolver,
            IProduct product)
            : base(telemetryService, translationManager, performanceViewModel, viewResolver, product)
        {
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
            _navigationService = navigationService;

            LanguageDependentProperties.Add(nameof(SuccessText));
        }

        /// <summary>
        /// Filled by the caller before the page is shown; the counts and SuccessText are computed
        /// from it on each read.
        /// </summary>
        public List<DriverUpdateResult> DriverUpdateResult { get; set; } = new List<DriverUpdateResult>();

        public int OutdatedDriverCountBeforeUpdate { get; set; }

        public bool Finished
        {
            get { return _finished; }
            set
            {
                SetProperty(ref _finished, value);
            }
        }

        public override void OnShowView(object previousViewModel)
        {
            Finished = true;
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            Finished = false;
            base.OnStartHidingView(newViewModel);
        }

        private int StillOutdatedDriverCount
        {
            // Drivers that were outdated before the update minus those updated; e.g. 5 before and
            // 3 successful leaves 2.
            get { return OutdatedDriverCountBeforeUpdate - UpdatedDriverCount; }
        }

        private int UpdatedDriverCount
        {
            get
            {
                // Sums SuccessfulCount across all results; an empty list gives 0.
                return DriverUpdateResult.Sum(updateResult => updateResult.SuccessfulCount);
            }
        }


        public string SuccessText
        {
            get
            {
                // With 5 outdated before and 5 successful, the all-up-to-date text is used; with 3
                // successful, the partial text is formatted with 3 and 5.
                if (StillOutdatedDriverCount == 0)
                {
                    return Translation.Translate("DriverUpdaterAllUptodate");
                }

                return Translation.TranslateFormat("DriverUpdaterPartialUpdated", UpdatedDriverCount, OutdatedDriverCountBeforeUpdate);
            }
        }

        public ICommand BackCommand => GetCommand(nameof(BackCommand), () => _navigationService.NavigateTo<PerformanceTilesViewModel>());

        public ICommand DetailsCommand => GetCommand(nameof(DetailsCommand), () =>
        {
            // The results are passed first so the result view has them when it opens.
            _driverUpdaterProxyViewModel.UpdateResultView(DriverUpdateResult);
            _driverUpdaterProxyViewModel.ShowResultView(true);
        });
    }
}
