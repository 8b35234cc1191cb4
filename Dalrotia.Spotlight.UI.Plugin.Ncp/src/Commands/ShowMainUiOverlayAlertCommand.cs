/*
 * Command-line action that shows the overlay alert for the message id passed as its parameter. A
 * blank parameter is logged and the action stops. Otherwise it picks a timeout strategy from the
 * current application state and initializes the view model with the id and strategy. Only when
 * initialization succeeds does it show the view model in a message box on the UI thread. Failures
 * are logged and not thrown.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Commands
{
    internal class ShowMainUiOverlayAlertCommand : ICommandLineAction
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ShowMainUiOverlayAlertCommand>(Component.UserInterface);
        private readonly IMessageBox _messageBox;
        private readonly IUiThreadDispatcher _dispatcher;
        private readonly INcpOverlayViewModel _viewModel;
        private readonly IApplicationStateFeed _stateFeed;

        /// <summary>
        /// Factories rather than instances, so each execution gets a strategy of its own.
        /// </summary>
        private readonly Func<ITimeoutStrategy> _timeoutStrategyFactory;

        private readonly Func<IApplicationStateOrTimeoutStrategy> _applicationStateOrTimeoutStrategyFactory;

        public ShowMainUiOverlayAlertCommand(
            IMessageBox messageBox,
            IUiThreadDispatcher dispatcher,
            INcpOverlayViewModel viewModel,
            IApplicationStateFeed stateFeed,
            Func<ITimeoutStrategy> timeoutStrategyFactory,
            Func<IApplicationStateOrTimeoutStrategy> applicationStateOrTimeoutStrategyFactory)
        {
            _messageBox = messageBox;
            _dispatcher = dispatcher;
            _viewModel = viewModel;
            _stateFeed = stateFeed;
            _timeoutStrategyFactory = timeoutStrategyFactory;
            _applicationStateOrTimeoutStrategyFactory = applicationStateOrTimeoutStrategyFactory;
        }

        public CommandLineActionId ActionId => CommandLineActionId.ShowMainUiOverlayAlert;

        public async Task ExecuteAsync(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
            {
                _logger.Error("Failed to handle the action {ActionId}: the parameter is empty", ActionId);
                return;
            }

            // The state-or-timeout strategy is chosen only when the application is in the Hidden
            // state; every other state gets the plain timeout strategy.
            ITimeoutStrategy timeoutStrategy = _stateFeed.CurrentState != ApplicationState.Hidden
                ? _timeoutStrategyFactory()
                : _applicationStateOrTimeoutStrategyFactory();
                
            if (!await _viewModel.InitializeAsync(MessageId.Create(parameter), timeoutStrategy))
            {
                _logger.Error("Failed to handle the action {ActionId}: the view model failed to initialize", ActionId);
                return;
            }

            // The await above may resume off the UI thread, so the dialog is shown through the
            // dispatcher.
            _dispatcher.Invoke(() => _messageBox.Show(_viewModel));
        }
    }
}
