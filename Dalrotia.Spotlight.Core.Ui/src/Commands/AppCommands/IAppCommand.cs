/*
 * A named command that runs asynchronously with one string parameter.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Core.Ui.Commands.AppCommands
{
    public interface IAppCommand
    {
        string Name { get; }
        Task ExecuteAsync(string parameter);
    }
}
