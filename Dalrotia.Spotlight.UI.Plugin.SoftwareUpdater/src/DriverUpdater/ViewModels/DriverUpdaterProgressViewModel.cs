/*
 * Shows a timed, simulated progress bar for a driver updater step: showing the view resets and
 * starts the injected multi-step fake progress, whose Changed events drive Progress, which in turn
 * updates the taskbar tile message and the percent or finalizing text. _isScanning keeps the view
 * from restarting while a run is under way; OnShowView prepares the progress and OnViewIsShown
 * then marks the run started through the virtual OnScanStart. Subclasses start real work in
 * OnScanStart and call SetRealProgressFinished when it ends, which detaches the fake progress and
 * jumps to 100.
 */
using System;
using System.Windows.Input;
using System.Windows.Shell;

using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx]
    public class DriverUpdaterProgressViewModel : DriverUpdaterViewModelBase
    {
        private readonly IMultiStepFakeProgress _fakeProgress;

        private double _progressValue;
        private bool _isCancelled;
        private bool _isIndeterminate;
        private bool _isScanning;

        /// <summary>
        /// Subclasses may change these before the view is shown; InitializeFakeProgress reads them
        /// at start, and the default one step of 8 seconds gives a 4-second fast-forward step.
        /// </summary>
        protected int ProgressStepCount { get; set; } = 1;
        protected TimeSpan ProgressStepTime { get; set; } = TimeSpan.FromSeconds(8);
        /// <summary>
        /// From 99 upward the view counts as finalizing: the text switches and the taskbar tile
        /// goes indeterminate.
        /// </summary>
        private const int MaxFakeProgressValue = 99;

        public DriverUpdaterProgressViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IMultiStepFakeProgress fakeProgress,
            IViewResolver viewResolver,
            IProduct product)
            : base(telemetryService, translationManager, performanceViewModel, viewResolver, product)
        {
            _fakeProgress = fakeProgress;

            LanguageDependentProperties.Add(nameof(ProgressText));
        }

        public double Progress
        {
            get => _progressValue;
            private set
            {
                // The tile update and the ProgressText notification run after SetProperty on every
                // set, whether or not the value changed.
                SetProperty(ref _progressValue, value, nameof(Progress));
                UpdateTileProgress();
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        public string ProgressText => GetProgressText();

        public bool IsCancelled
        {
            get => _isCancelled;
            private set => SetProperty(ref _isCancelled, value, nameof(IsCancelled));
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            private set => SetProperty(ref _isIndeterminate, value, nameof(IsIndeterminate));
        }

        private bool FakeProgressIsRunning => _progressValue < MaxFakeProgressValue;

        public override void OnShowView(object previousViewModel)
        {
            // Skipped while a run is under way, so reshowing the view neither restarts the
            // progress nor attaches a second Changed handler.
            if (!_isScanning)
            {
                InitializeFakeProgress();
            }

            base.OnShowView(previousViewModel);
        }

        public override void OnViewIsShown()
        {
            base.OnViewIsShown();

            if (!_isScanning)
            {
                OnScanStart();
            }
        }

        protected virtual void OnScanStart()
        {
            _isScanning = true;
        }

        protected virtual void OnScanCanceled()
        {
            // Set before finishing so the ProgressText refresh raised by Progress = 100 shows the
            // canceling text instead of finalizing.
            IsCancelled = true;
            SetRealProgressFinished();
        }

        protected void SetRealProgressFinished()
        {
            _isScanning = false;

            _fakeProgress.Reset();
            // Unhooking before Progress = 100 keeps a later fake tick from pulling the bar back
            // below 100.
            _fakeProgress.Changed -= OnFakeProgressChanged;
            Progress = 100;
        }

        private void InitializeFakeProgress()
        {
            _isScanning = false;
            IsIndeterminate = false;
            IsCancelled = false;
            Progress = 0;

            // Reset comes first so the earlier run's state is cleared before the handler is
            // attached and the new run starts; updates then arrive every 200 ms.
            _fakeProgress.Reset();
            _fakeProgress.Changed += OnFakeProgressChanged;
            _fakeProgress.Start(new MultiStepFakeProgressOptions
            {
                StepsCount = ProgressStepCount,
                UpdateInterval = TimeSpan.FromMilliseconds(200),
                StepTimeConstant = ProgressStepTime,
                FastForwardStepTime = new TimeSpan(ProgressStepTime.Ticks / 2)
            });
            _fakeProgress.UpdateRealProgress(100);
        }

        private void OnFakeProgressChanged(object sender, double progress)
        {
            Progress = progress;
        }

        private string GetProgressText()
        {
            if (IsCancelled)
            {
                return Translation.Translate("SmartScanProgressCanceling");
            }

            // The percent is truncated, so 42.7 shows as 42.
            return FakeProgressIsRunning
                ? Translation.TranslateFormat("DriverUpdaterScanningPerc", (int)_progressValue)
                : Translation.Translate("DriverUpdaterFinalizing");
        }

        private void UpdateTileProgress()
        {
            TaskbarItemProgressState progressState = FakeProgressIsRunning
                ? TaskbarItemProgressState.Normal
                : TaskbarItemProgressState.Indeterminate;

            IsIndeterminate = !FakeProgressIsRunning;

            // Progress is sent on a 0 to 1 scale, so 50 becomes 0.5; at 99 or above the state is
            // Indeterminate and IsIndeterminate is true.
            Messenger.Default.Send(new TileProgressMessage
            {
                Progress = Progress / 100,
                Cancelled = false,
                ProxyViewKey = "Performance",
                ProgressState = progressState
            });
        }

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), OnScanCanceled);
    }
}
