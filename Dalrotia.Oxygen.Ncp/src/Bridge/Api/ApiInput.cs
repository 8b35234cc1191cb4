/*
 * Immutable record of one bridge call: the command name, its raw argument string, and the display
 * context and message id in force when the call arrived, which handlers read to decide and act.
 */
using Dalrotia.Oxygen.Ncp.Bridge.Api.Product;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api
{
    public sealed class ApiInput
    {
        public ApiInput(string command, string args, DisplayContext displayContext, string messageId)
        {
            Command = command;
            Args = args;
            DisplayContext = displayContext;
            MessageId = messageId;
        }

        public string Command { get; }

        public string Args { get; }

        public DisplayContext DisplayContext { get; }

        public string MessageId { get; }
    }
}
