/*
 * Record of one message, keyed by MessageId. Each setter returns an IMessageRecord, so received
 * and expiry dates, subject, category and read state can be set in one chained call. AsModel then
 * yields the matching IMessageModel.
 */
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed
{
    internal interface IMessageRecord
    {
        MessageId Id { get; }

        IMessageRecord SetReceived(System.DateTime value);        
        IMessageRecord SetExpiration(System.DateTime value);
        IMessageRecord SetSubject(string value);
        IMessageRecord SetCategory(Category value);
        IMessageRecord SetIsRead(bool value);

        IMessageModel AsModel();
    }
}
