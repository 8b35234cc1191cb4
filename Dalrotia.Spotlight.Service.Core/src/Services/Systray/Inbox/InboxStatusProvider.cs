using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox
{
    /// <summary>
    /// Counts the unread messages among the message center records of the NCP storage. Every
    /// saved record (a new message, a message marked read or deleted) raises StatusChanged with
    /// the new count.
    /// </summary>
    [ExportEx(typeof(IInboxStatusProvider))]
    internal sealed class InboxStatusProvider : IInboxStatusProvider
    {
        private readonly IMCRecord _records;
        private readonly IMessageFilter _filter;

        public InboxStatusProvider(INcpStorage storage, IMessageFilter filter)
        {
            _records = storage.MCRecord;
            _filter = filter;
            _records.MessageSaved += (sender, args) => StatusChanged?.Invoke(this, new InboxStatusEventArgs(GetStatus()));
        }

        public event EventHandler<InboxStatusEventArgs> StatusChanged;

        public InboxStatus GetStatus()
        {
            return new InboxStatus
            {
                UnreadMessageCount = _records.FindMCRecordList(new Dictionary<string, object>()).Count(_filter.IsUnread)
            };
        }
    }
}
