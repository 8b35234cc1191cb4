/*
 * Handler for named message commands with JSON parameters; CanHandle reports whether a given
 * command is accepted.
 */
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IMessageActionHandler
    {
        void HandleCommand(string command, JObject parameters);
        bool CanHandle(string command);
    }
}
