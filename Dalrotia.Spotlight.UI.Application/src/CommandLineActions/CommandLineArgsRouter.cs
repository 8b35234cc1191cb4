/*
 * Keeps the environment and window message sender supplied by the constructor;
 * ICommandLineArgsRouter names this type's job as sending the command line to another instance.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.WinApi;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal partial class CommandLineArgsRouter : ICommandLineArgsRouter
    {
        private readonly IEnvironment _environment;
        private readonly IWindowMessageSender _windowMessageSender;

        public CommandLineArgsRouter(IEnvironment environment, IWindowMessageSender windowMessageSender)
        {
            _environment = environment;
            _windowMessageSender = windowMessageSender;
        }
    }
}
