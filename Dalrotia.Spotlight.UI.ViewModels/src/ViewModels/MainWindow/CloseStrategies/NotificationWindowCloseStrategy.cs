/*
 * Window close strategy that chooses between two outcomes based on the command-line arguments. If
 * the window was shown at logon, Close publishes a plain WindowClosingEvent. Otherwise it requests
 * the dashboard and then publishes the event with Cancel set to true. Both paths carry the
 * telemetry button name given at construction.
 */
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Prism.Events;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies
{
    public class NotificationWindowCloseStrategy : IWindowCloseStrategy
    {
        private readonly ICommandLineArgs _commandLineArgs;
        private readonly INavigationService _navigation;
        private readonly IEventAggregator _eventAggregator;
        private readonly string _telemetryButtonName;

        public NotificationWindowCloseStrategy(
            ICommandLineArgs commandLineArgs,
            INavigationService navigation,
            IEventAggregator eventAggregator,
            string telemetryButtonName)
        {
            _commandLineArgs = commandLineArgs;
            _navigation = navigation;
            _eventAggregator = eventAggregator;
            _telemetryButtonName = telemetryButtonName;
        }

        public void Close()
        {
            // The logon check is read again on every Close rather than being cached in the
            // constructor.
            if (_commandLineArgs.IsShownAtLogon())
            {
                _eventAggregator.GetEvent<WindowClosingEvent>()
                                .Publish(new WindowClosingEventArgs(this)
                                         {
                                             TelemetryButtonName = _telemetryButtonName,
                                         });
            }
            else
            {
                // In this branch the window stays in use: the dashboard is requested first, and
                // the close is then published with Cancel set to true.
                _navigation.NavigateToDashboard();

                _eventAggregator.GetEvent<WindowClosingEvent>()
                                .Publish(new WindowClosingEventArgs(this)
                                         {
                                             Cancel = true,
                                             TelemetryButtonName = _telemetryButtonName,
                                         });
            }
        }
    }
}
