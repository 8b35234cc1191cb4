using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Services
{
    /// <summary>
    /// Saves a new local state of an inbox message, in the background.
    /// </summary>
    internal interface IMessageStateService
    {
        void Update(MessageId id, MessageState state);
    }
}
