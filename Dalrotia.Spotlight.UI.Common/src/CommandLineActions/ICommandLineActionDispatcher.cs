/*
 * Contract that lists the available command-line action ids and asynchronously dispatches an
 * action described by a CommandLineActionDescriptor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;

namespace Dalrotia.Spotlight.UI.Common.CommandLineActions
{
    public interface ICommandLineActionDispatcher
    {
        IReadOnlyCollection<CommandLineActionId> GetAvailableActions();

        Task DispatchAsync(CommandLineActionDescriptor action);
    }
}
