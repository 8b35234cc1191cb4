/*
 * Controls how the main window closes: a list used as a stack of close strategies, seeded with a
 * standard one, where Close runs the most recently pushed entry. Pushing adds a non-null strategy;
 * popping removes its last occurrence and ignores strategies that are not in the list. Separately,
 * each WindowClosingEvent is handled on the UI thread to record telemetry and close the
 * application's main window unless the event was cancelled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using DryIocAttributes;
using Prism.Events;
using System.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow
{
    [ExportEx(typeof(IMainWindowModel))]
    internal sealed class MainWindowModel : IMainWindowModel
    {
        private readonly List<IWindowCloseStrategy> _closeStrategyHistory;
        private readonly ITelemetryServiceClient _telemetry;

        public MainWindowModel(IEventAggregator eventAggregator, ITelemetryServiceClient telemetry)
        {
            _telemetry = telemetry;
            _closeStrategyHistory = new List<IWindowCloseStrategy>
            {
                new StandardWindowCloseStrategy(eventAggregator, "window_close")
            };

            // Capturing the constructing thread's context gives ThreadOption.UIThread a thread to
            // dispatch to; the true argument keeps a strong reference to this subscriber.
            eventAggregator.GetEvent<WindowClosingEvent>().SynchronizationContext = SynchronizationContext.Current;

            eventAggregator.GetEvent<WindowClosingEvent>().Subscribe(
                HandleCloseWindow,
                ThreadOption.UIThread,
                true);
        }

        public void Close()
        {
            // With an empty list, for instance after the seed strategy was popped, nothing
            // happens.
            _closeStrategyHistory.LastOrDefault()?.Close();
        }

        public void PopCloseStrategy(IWindowCloseStrategy strategy)
        {
            var index = _closeStrategyHistory.LastIndexOf(strategy);
            if (index < 0)
            {
                return;
            }

            _closeStrategyHistory.RemoveAt(index);
        }

        public void PushCloseStrategy(IWindowCloseStrategy strategy)
        {
            if (strategy == null)
            {
                return;
            }

            _closeStrategyHistory.Add(strategy);
        }

        private void HandleCloseWindow(WindowClosingEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.TelemetryButtonName))
            {
                _telemetry.ButtonClick(new TelemetryButtonClickArgs { ButtonName = args.TelemetryButtonName });
            }

            if (args.Cancel == false)
            {
                Application.Current?.MainWindow?.Close();
            }
        }
    }
}
