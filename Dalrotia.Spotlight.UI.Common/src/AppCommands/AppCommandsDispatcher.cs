/*
 * Runs every registered app command whose Name matches the requested name, passing the optional
 * parameter through. Commands come from a DryIoc lazy enumerable, so they are resolved only when
 * DispatchAsync enumerates them. Errors from the returned tasks are logged and not passed back to
 * the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.AppCommands
{
    [ExportEx(typeof(IAppCommandsDispatcher))]
    public class AppCommandsDispatcher : IAppCommandsDispatcher
    {
        private readonly LazyEnumerable<IAppCommand> _commands;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IAppCommandsDispatcher>();

        public AppCommandsDispatcher(LazyEnumerable<IAppCommand> commands)
        {
            _commands = commands;
        }

        public async Task DispatchAsync(string commandName, string? param = null)
        {
            // ToArray starts all matching commands before any is awaited, so they run
            // concurrently. The == comparison is ordinal and case-sensitive, so "Open" does not
            // match "open".
            var tasks = _commands
                .Where(c => c.Name == commandName)
                .Select(c =>
                {
                    _logger.Information("Execute command: {0}, param: {1}", commandName, param);
                    return c.ExecuteAsync(param);
                })
                .ToArray();

            if (!tasks.Any())
            {
                _logger.Error("Requested command was not found: {0}, param: {1}", commandName, param);
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch
            {
                // The await rethrows only the first failure, so each faulted task's own exception
                // is logged here. Canceled tasks have a null Exception and are skipped.
                tasks.Where(t => t.Exception != null)
                    .Select(t => t.Exception)
                    .ForEach(ex => _logger.Error(ex!, "Exception during AppCommand execution"));
            }
        }
    }
}
