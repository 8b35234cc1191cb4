using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.CommandLineActions
{
    /// <summary>
    /// Hands a command-line action to every registered ICommandLineAction with its id, with the
    /// descriptor's parameter.
    /// </summary>
    [ExportEx(typeof(ICommandLineActionDispatcher))]
    internal sealed class CommandLineActionDispatcher : ICommandLineActionDispatcher
    {
        private readonly LazyEnumerable<ICommandLineAction> _actions;

        public CommandLineActionDispatcher(LazyEnumerable<ICommandLineAction> actions)
        {
            _actions = actions;
        }

        public IReadOnlyCollection<CommandLineActionId> GetAvailableActions()
        {
            return _actions.Select(a => a.ActionId).Distinct().ToArray();
        }

        public Task DispatchAsync(CommandLineActionDescriptor action)
        {
            return Task.WhenAll(_actions.Where(a => a.ActionId == action.CommandLineActionId)
                                        .Select(a => a.ExecuteAsync(action.Parameter))
                                        .ToArray());
        }
    }
}
