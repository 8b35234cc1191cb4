/*
 * Window close strategy whose Close publishes a WindowClosingEvent with Cancel set to true and a
 * telemetry button name, so subscribers receive the close as cancelled.
 */
using Dalrotia.Spotlight.Core.Ui.Windows;
using Prism.Events;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies
{
    internal sealed class CancelWindowCloseStrategy : IWindowCloseStrategy
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly string _telemetryButtonName;

        /// <summary>
        /// telemetryButtonName defaults to "window_close" and is sent unchanged with every event
        /// this instance publishes.
        /// </summary>
        public CancelWindowCloseStrategy(
            IEventAggregator eventAggregator,
            string telemetryButtonName = "window_close")
        {
            _eventAggregator = eventAggregator;
            _telemetryButtonName = telemetryButtonName;
        }

        public void Close()
        {
            _eventAggregator.GetEvent<WindowClosingEvent>()
                            .Publish(new WindowClosingEventArgs(this)
                                     {
                                         Cancel = true,
                                         TelemetryButtonName = _telemetryButtonName,
                                     });
        }
    }
}
