using System;
using Dalrotia.Oxygen.Ncp.Db;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox
{
    /// <summary>
    /// An unread inbox message: an inbox-mode record that is viewable, not expired and whose local
    /// state is UNREAD in any case, as the inbox window lists it.
    /// </summary>
    [ExportEx(typeof(IMessageFilter))]
    internal sealed class MessageFilter : IMessageFilter
    {
        public bool IsUnread(MCRecordData record)
        {
            return StringComparer.OrdinalIgnoreCase.Equals("INBOX", record.MessageMode)
                && record.MessageViewableState
                && StringComparer.OrdinalIgnoreCase.Equals("UNREAD", record.MessageState)
                && DateTimeOffset.FromUnixTimeMilliseconds(record.MessageExpirationTimeStamp).UtcDateTime > DateTime.UtcNow;
        }
    }
}
