/*
 * Store contract whose only operation removes a given IMessageModel.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed
{
    internal interface IMessageRepository
    {
        void Remove(IMessageModel message);
    }
}
