using System;
using Dalrotia.Oxygen.Ncp.Db;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox
{
    /// <summary>
    /// An unread inbox message: an inbox-mode record that is viewable and whose local state is
    /// UNREAD (the inbox stores its states upper-cased).
    /// </summary>
    [ExportEx(typeof(IMessageFilter))]
    internal sealed class MessageFilter : IMessageFilter
    {
        public bool IsUnread(MCRecordData record)
        {
            return StringComparer.OrdinalIgnoreCase.Equals("INBOX", record.MessageMode)
                && record.MessageViewableState
                && record.MessageState == "UNREAD";
        }
    }
}
