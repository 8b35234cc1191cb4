/*
 * Contract for running app commands by name with an optional string parameter.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Common.AppCommands
{
    public interface IAppCommandsDispatcher
    {
        Task DispatchAsync(string commandName, string? param = null);
    }
}
