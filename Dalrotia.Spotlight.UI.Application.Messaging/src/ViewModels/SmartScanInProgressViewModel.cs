/*
 * Shows a small "scan in progress" notification whose progress bar is driven by a timer, not by
 * real scan progress. The constructor wires up the commands and at once starts counting from 0 to
 * 100 percent over about 90 seconds. After that the bar switches to an indeterminate state. The
 * details command starts the main UI with a start-smart-scan command-line action and closes the
 * notification only when that launch reports success.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    using System;
    using System.Windows.Input;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.CommandLine;
    using Dalrotia.Spotlight.Common.Interface.Timer;
    using Dalrotia.Spotlight.Common.Utils;
    using DryIocAttributes;
    using Interfaces;
    using JetBrains.Annotations;
    using Models;
    using Prism.Commands;

    [ExportEx]
    [UsedImplicitly]
    internal class SmartScanInProgressViewModel : BuiltinContentViewModel
    {
        private static readonly TimeSpan FakeProgressDuration = TimeSpan.FromSeconds(90);

        private readonly IPeriodicTimer _timer;
        private readonly IProcessStarter _processStarter;
        private int _progressValue;
        private bool _progressInfinite;

        public SmartScanInProgressViewModel(IWindowPositioner windowPositioner, INotificationModel model, IPeriodicTimer timer, IProcessStarter processStarter)
            : base(windowPositioner, model, 338, 340)
        {
            _timer = timer;
            _processStarter = processStarter;

            ShowDetailsCommand = new DelegateCommand(ShowDetails);
            CloseCommand = new DelegateCommand(RequestClose);

            RunFakeProgress();
        }

        public ICommand CloseCommand { get; }

        public ICommand ShowDetailsCommand { get; }

        public string Title => ProductDefinitions.CompanyName;

        public int ProgressValue
        {
            get => _progressValue;
            private set
            {
                // ProgressValueString is computed from the field, so it gets its own change
                // notification after each value change; without it the percentage text would not
                // update with the bar.
                SetProperty(ref _progressValue, value, nameof(ProgressValue));
                RaisePropertyChanged(nameof(ProgressValueString));
            }
        }

        public bool ProgressInfinite
        {
            get => _progressInfinite;
            private set => SetProperty(ref _progressInfinite, value, nameof(ProgressInfinite));
        }

        public string ProgressValueString => $@"{_progressValue}%";

        private void ShowDetails()
        {
            var result = _processStarter.StartAndForgetSigned(ProductDefinitions.MainUiPath, $"/{CommandLineActionId.StartSmartScan}");

            if (result == ProcessStartResult.Successful)
            {
                RequestClose();
            }
        }

        private void RunFakeProgress()
        {
            ProgressInfinite = false;

            ProgressValue = 0;
            _timer.Elapsed += FakeProgressTimerOnElapsed;
            // The tick interval is a hundredth of the total duration: 90 000 ms / 100 = 900 ms, so
            // 100 one-percent steps take about 90 seconds.
            _timer.Start(TimeSpan.FromMilliseconds(Math.Round(FakeProgressDuration.TotalMilliseconds / 100)));
        }

        private void FakeProgressTimerOnElapsed(object sender, EventArgs e)
        {
            // Math.Min keeps the value at 100 if a tick arrives after the limit was reached.
            ProgressValue = Math.Min(100, ProgressValue + 1);

            if (ProgressValue < 100)
            {
                return;
            }

            // Once 100 is reached, the timer is stopped and the handler detached so no further
            // ticks change the value, and the bar switches to indeterminate mode.
            _timer.Stop();
            _timer.Elapsed -= FakeProgressTimerOnElapsed;

            ProgressInfinite = true;
        }
    }
}
