/*
 * Pairs a message's IMessageContent with an INativeBridge and lets callers report that the content
 * was shown.
 */
using Dalrotia.Oxygen.Ncp.Bridge;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    internal interface IMessageContentModel
    {
        IMessageContent Content { get; }
        INativeBridge Bridge { get; }

        void TrackShown();
    }
}
