/*
 * Contract for running the current process's command line actions asynchronously.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal interface ICommandLineArgsHandler
    {
        Task ProcessCommandLineActions();
    }
}
