/*
 * Contract for handing this process's command line over to another application instance.
 */
namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal interface ICommandLineArgsRouter
    {
        void SendCommandLineToOtherInstance();
    }
}
