/*
 * Runs command line actions from two sources: this process's own arguments, and messages later
 * received through the window message receiver. Each source is turned into
 * CommandLineActionDescriptor values, filtered to the ids the dispatcher reports as available, and
 * dispatched concurrently. Failures are logged rather than thrown. Messages equal to the activate
 * identifier are skipped here because ActivateCommandHandler handles them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Common.WinApi;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal sealed class CommandLineArgsHandler : ICommandLineArgsHandler
    {
        private readonly ICommandLineActionDispatcher _commandDispatcher;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger;

        public CommandLineArgsHandler(ICommandLineActionDispatcher commandDispatcher,
                                      IEnvironment                 environment,
                                      IWindowMessageReceiver       windowMessageReceiver)
        {
            _commandDispatcher = commandDispatcher;
            _environment = environment;
            _logger = LoggerFactory.GetLogger<CommandLineArgsHandler>();

            // Subscribing in the constructor means messages are handled from construction on,
            // whether or not ProcessCommandLineActions is ever called.
            windowMessageReceiver
                                 .Where(x => x != ActivateCommandHandler.ActivateMessageId)
                                 .Subscribe(OnWindowMessageReceived);
        }

        public Task ProcessCommandLineActions()
        {
            return ProcessCommandLineActions(
                CommandLineActionDescriptor.FromArguments(_environment.GetCommandLineArgs()));
        }

        /// <summary>
        /// Being async void, nothing awaits this handler, so exceptions from parsing or dispatch
        /// are caught and logged here instead of propagating.
        /// </summary>
        private async void OnWindowMessageReceived(string message)
        {
            try
            {
                _logger.Information("Message received: {Message}", message);
                await ProcessCommandLineActions(CommandLineActionDescriptor.FromMessage(message));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception occurred during window message processing");
            }
        }

        private async Task ProcessCommandLineActions(
            IEnumerable<CommandLineActionDescriptor> candidateDescriptors)
        {
            // ToArray starts every dispatch at once and keeps the task list so faulted tasks can
            // be inspected after WhenAll.
            var actionHandleTasks = candidateDescriptors
                                    .Where(IsActionAvailable)
                                    .Select(_commandDispatcher.DispatchAsync)
                                    .ToArray();

            try
            {
                await Task.WhenAll(actionHandleTasks);
            }
            catch (Exception)
            {
                // Awaiting WhenAll rethrows only the first exception, so each faulted task's
                // AggregateException is logged separately; cancelled tasks have no Exception and
                // are not logged, and an empty descriptor list completes without logging.
                foreach (var exception in actionHandleTasks.Where(t => t.Exception != null).Select(t => t.Exception))
                {
                    _logger.Error(exception, "Failed to process command line argument");
                }
            }
        }

        /// <summary>
        /// Queries the dispatcher's available actions again for every descriptor.
        /// </summary>
        private bool IsActionAvailable(CommandLineActionDescriptor descriptor)
        {
            return _commandDispatcher.GetAvailableActions().Contains(descriptor.CommandLineActionId);
        }
    }
}
