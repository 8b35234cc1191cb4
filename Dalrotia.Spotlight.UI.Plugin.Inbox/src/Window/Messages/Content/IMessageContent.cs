/*
 * Web content for one message: it extends IWebContent with the message's MessageId and a bridge
 * script string.
 */
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    internal interface IMessageContent : IWebContent
    {
        MessageId MessageId { get; }
        string BridgeScript { get; }
    }
}
