/*
 * Drives the driver updater's intro page: the scan command sends a scan-start telemetry event,
 * asks the proxy view model to switch to the scan progress view and stamps the scan time from the
 * injected clock. That stamp lives only in this instance and feeds the computed visibility flag
 * and "last scan" text, which OnShowView re-announces each time the page is shown. The back
 * command leaves for the performance tiles page.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Dalrotia.Spotlight.Common.Utils.Timer;
using System;
using System.Windows.Input;

using DryIocAttributes;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx]
    public class DriverUpdaterIntroViewModel : DriverUpdaterViewModelBase
    {
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;
        private readonly INavigationService _navigationService;
        private readonly IClock _clock;

        /// <summary>
        /// Stays at default(DateTime) until StartScan runs, which is how IsLastScanInfoVisible
        /// tells that no scan has been started yet.
        /// </summary>
        private DateTime _lastScanTimestamp;

        public DriverUpdaterIntroViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            INavigationService navigationService,
            IClock clock,
            IViewResolver viewResolver,
            IProduct product)
            : base(telemetryService, translationManager, performanceViewModel, viewResolver, product)
        {
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
            _navigationService = navigationService;
            _clock = clock;

            LanguageDependentProperties.Add(nameof(LastScanInformation));
        }

        /// <summary>
        /// True only after a scan was started and more than 60 seconds have passed by the clock; at
        /// exactly 60 seconds it is still false.
        /// </summary>
        public bool IsLastScanInfoVisible => _lastScanTimestamp != default(DateTime) &&
                                             _clock.UtcNow - _lastScanTimestamp > TimeSpan.FromSeconds(60);

        public string LastScanInformation => GetLastScanText();

        public override void OnShowView(object previousViewModel)
        {
            // Both values are computed from the clock on each read and nothing signals when time
            // passes, so they are refreshed every time the page is shown.
            RaisePropertyChanged(nameof(IsLastScanInfoVisible));
            RaisePropertyChanged(nameof(LastScanInformation));

            base.OnShowView(previousViewModel);
        }

        private string GetLastScanText()
        {
            // Picks the unit by threshold and truncates the count, which is passed to
            // TranslatePlural: 90 seconds gives 1 minute, and 2.5 hours gives 2 hours.
            TimeSpan elapsed = _clock.UtcNow - _lastScanTimestamp;

            string formattedTime;

            if (elapsed < TimeSpan.FromMinutes(1))
            {
                formattedTime = Translation.TranslatePlural(
                    "TimeSpanSecondMore",
                    (long)elapsed.TotalSeconds);
            }
            else if (elapsed < TimeSpan.FromHours(1))
            {
                formattedTime = Translation.TranslatePlural(
                    "TimeSpanMinuteMore",
                    (long)elapsed.TotalMinutes);
            }
            else
            {
                formattedTime = Translation.TranslatePlural(
                    "TimeSpanHourMore",
                    (long)elapsed.TotalHours);
            }

            return string.Format(Translation.Translate("DriverUpdaterLastScan"), formattedTime);
        }

        private void StartScan()
        {
            TelemetryService.DriverUpdaterScan(new TelemetryDriverUpdaterScanArgs
            {
                IsScanStart = true,
                OutdatedCount = -1
            });

            _driverUpdaterProxyViewModel.ShowScanProgressView();
            // The stamp marks when the scan was started, not when it finished.
            _lastScanTimestamp = _clock.UtcNow;
        }

        public ICommand ScanCommand => GetCommand(nameof(ScanCommand), StartScan);

        public ICommand BackCommand => GetCommand(nameof(BackCommand),
            () => _navigationService.NavigateTo<PerformanceTilesViewModel>());
    }
}
