using System.Linq;

namespace Dalrotia.Spotlight.UI.Application.CommandLineActions
{
    internal partial class CommandLineArgsRouter
    {
        /// <summary>
        /// Sends the activate message first, so a hidden instance is shown, then each argument of
        /// this process (the program path left out) as a message of its own.
        /// </summary>
        public void SendCommandLineToOtherInstance()
        {
            foreach (var message in _environment.GetCommandLineArgs().Skip(1).Prepend(ActivateCommandHandler.ActivateMessageId))
            {
                _windowMessageSender.Send(message);
            }
        }
    }
}
