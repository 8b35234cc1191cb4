/*
 * Disposable model of one message. It holds the message's identity and its content model, plus
 * observable properties for the received and expiry dates, subject, category and read state that
 * subscribers can follow. MarkAsRead is the one operation the contract gives for changing state.
 */
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages
{
    internal interface IMessageModel: System.IDisposable
    {
        MessageId Id { get; }
        IMessageContentModel Content { get; }
        ObservableProperty<System.DateTime> Received { get; }
        ObservableProperty<System.DateTime> Expiration { get; }
        ObservableProperty<string> Subject { get; }
        ObservableProperty<Category> Category { get; }
        ObservableProperty<bool> IsRead { get; }

        void MarkAsRead();
    }
}
