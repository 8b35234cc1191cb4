/*
 * Contract for one command-line action, identified by its CommandLineActionId and run
 * asynchronously with a string parameter.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.CommandLine;

namespace Dalrotia.Spotlight.UI.Common.CommandLineActions
{
    public interface ICommandLineAction
    {
        CommandLineActionId ActionId { get; }

        Task ExecuteAsync(string parameter);
    }
}
