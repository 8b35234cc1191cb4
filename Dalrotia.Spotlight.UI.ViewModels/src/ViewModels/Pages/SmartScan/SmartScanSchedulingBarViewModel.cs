/*
 * Drives the bar that shows whether scheduled smart scans are on and when the next one runs. It
 * offers a toggle and an edit button that opens the schedule dialog. The only cached state is the
 * next run time, read from the scheduler service on construction, whenever the view is shown,
 * after each toggle and whenever the schedule dialog closes. The NextRun setter re-raises the
 * status text, the enabled flag and the edit command's CanExecute, so one refresh updates the
 * whole bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
using Prism.Commands;
using DryIoc;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [Export(typeof(ISmartScanSchedulingBarViewModel))]
    public sealed class SmartScanSchedulingBarViewModel : ViewModel, ISmartScanSchedulingBarViewModel
    {
        private readonly ISmartScanSchedulerServiceClient _schedulerService;
        private readonly IModalDialogService _modalDialogService;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        /// <summary>
        /// Local time of the next scheduled run. Null when scheduling is off or the service query
        /// failed.
        /// </summary>
        private DateTime? _nextRun;

        public SmartScanSchedulingBarViewModel(
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            ISmartScanSchedulerServiceClient schedulerService,
            IModalDialogService modalDialogService,
            IReadOnlyProductFeatureSet productFeatureSet,
            IScheduler scheduler)
            : base(telemetry, translator)
        {
            _schedulerService = schedulerService;
            _modalDialogService = modalDialogService;
            _productFeatureSet = productFeatureSet;

            LanguageDependentProperties.AddRange(new List<string>
            {
                nameof(StatusText),
                nameof(EditText),
            });

            // Edit is available only while a next run is known, that is, while scheduling is on.
            EditSchedulingCommand = new AsyncCommand(
                () => _modalDialogService.ShowAsync<SmartScanScheduleViewModel>(),
                () => IsSchedulingEnabled);

            SetSchedulingCommand =
                new DelegateCommand<bool?>(SetScheduling);

            // Refreshes after the schedule dialog closes so edits made there show up on the bar.
            // Only closes of that dialog pass the filter, and the refresh runs on the injected
            // scheduler before it raises property changes. The subscription is handed to
            // RegisterDisposable.
            RegisterDisposable(
                Observable.FromEventPattern<ModalClosedEventArgs>(_modalDialogService, nameof(_modalDialogService.Closed))
                    .Where(args => args.EventArgs.ViewModelType == typeof(SmartScanScheduleViewModel))
                    .ObserveOn(scheduler)
                    .Subscribe(_ => RefreshState()));

            RefreshState();
        }

        /// <summary>
        /// Both feature flags must report true; any other result for either flag gives false.
        /// </summary>
        public bool IsEnabled => _productFeatureSet.Contains("SmartScanScheduler") == true &&
                                 _productFeatureSet.Contains("SmartScanSchedulerOnResultScreenTop") == true;

        public string StatusText => GetStatusText();

        public string EditText => Translation.Translate("SmartScanSchedulingBarEditScheduleBtnLabel");

        public bool IsSchedulingEnabled => NextRun != null;

        public DelegateCommand<bool?> SetSchedulingCommand { get; }

        public AsyncCommand EditSchedulingCommand { get; }

        public override void OnViewIsShown()
        {
            RefreshState();

            base.OnViewIsShown();
        }

        private DateTime? NextRun
        {
            get => _nextRun;
            set
            {
                _nextRun = value;
                RaisePropertyChanged(nameof(StatusText));
                RaisePropertyChanged(nameof(IsSchedulingEnabled));
                EditSchedulingCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A null value throws, so only a definite on or off reaches the service and the telemetry.
        /// </summary>
        private void SetScheduling(bool? enable)
        {
            if (!enable.HasValue)
            {
                throw new InvalidOperationException("Enable value must be set");
            }

            _schedulerService.SetSchedule(new SmartScanSchedulerSetScheduleArgs
            {
                Enabled = enable.Value
            });

            TelemetryService.ToggleButtonClick(new TelemetryToggleButtonClickArgs
            {
                ButtonName = "smart_scan_scheduled_toggle",
                NewState = enable.Value ? ToggleButtonState.On : ToggleButtonState.Off
            });

            // Reads the schedule back from the service instead of assuming the request took
            // effect, so the bar shows what the service reports.
            RefreshState();
        }

        private string GetStatusText()
        {
            if (!IsSchedulingEnabled)
            {
                return Translation.Translate("SmartScanSchedulingBarSchedulingDisabledLabel");
            }
            else
            {
                // NextRun is passed as the format argument and is already in local time.
                return Translation.TranslateFormat("SmartScanSchedulingBarNextScheduleLabel", NextRun);
            }
        }

        private void RefreshState()
        {
            var response = _schedulerService.GetSchedule();
            var isSuccess = response?.IsSuccess() ?? false;
            // A null response, a failed response or a disabled schedule all give null, which reads
            // as scheduling disabled. ToLocalTime treats a value of unspecified kind as UTC: a run
            // at 14:00 UTC shows as 16:00 in a UTC+2 zone.
            NextRun = isSuccess && response.Enabled ? response.NextRun.ToLocalTime() : default(DateTime?);
        }
    }
}
