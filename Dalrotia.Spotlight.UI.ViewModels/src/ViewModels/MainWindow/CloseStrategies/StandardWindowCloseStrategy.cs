/*
 * Window close strategy whose Close publishes a WindowClosingEvent that sets only the telemetry
 * button name, which defaults to "window_close". Cancel is left at its default, unlike the
 * strategies that set it to true.
 */
using Dalrotia.Spotlight.Core.Ui.Windows;
using Prism.Events;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies
{
    internal sealed class StandardWindowCloseStrategy : IWindowCloseStrategy
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly string _telemetryButtonName;

        public StandardWindowCloseStrategy(
            IEventAggregator eventAggregator,
            string telemetryButtonName = "window_close")
        {
            _eventAggregator = eventAggregator;
            _telemetryButtonName = telemetryButtonName;
        }

        public void Close()
        {
            // Each call builds a new event args instance, so calling Close twice publishes twice.
            _eventAggregator.GetEvent<WindowClosingEvent>()
                            .Publish(new WindowClosingEventArgs(this)
                                     {
                                         TelemetryButtonName = _telemetryButtonName,
                                     });
        }
    }
}
