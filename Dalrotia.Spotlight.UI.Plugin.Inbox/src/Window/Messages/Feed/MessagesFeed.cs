using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Reactive.DynamicDataEx;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Ncp.Services;
using DryIocAttributes;
using DynamicData;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed
{
    /// <summary>
    /// The user's inbox messages: the service's records in inbox mode that are viewable, not deleted
    /// and not expired, read again each time the service reports a message change. A message keeps
    /// its model while it stays; one that leaves is disposed.
    /// </summary>
    [ExportEx(typeof(IMessagesFeed))]
    [ExportEx(typeof(IMessageRepository))]
    internal sealed class MessagesFeed : IMessagesFeed, IMessageRepository
    {
        private readonly SourceCache<IMessageRecord, MessageId> _records = new SourceCache<IMessageRecord, MessageId>(record => record.Id);
        private readonly INcpService _ncp;
        private readonly IFactory<MCRecordData, IMessageRecord> _recordFactory;
        private readonly IClock _clock;

        public MessagesFeed(INcpService ncp, IFactory<MCRecordData, IMessageRecord> recordFactory, IClock clock, ITaskRunner taskRunner)
        {
            _ncp = ncp;
            _recordFactory = recordFactory;
            _clock = clock;

            _records.Connect().DisposeMany().Subscribe();
            UnreadCount = _records.Connect()
                .CombineLatestMany(record => record.AsModel().IsRead)
                .Select(isRead => isRead.Count(read => !read))
                .ToProperty(0);

            _ncp.MessageUpdated += (sender, args) => Load();
            taskRunner.StartOnThreadPoolThread(Load);
        }

        public IReactiveProperty<int> UnreadCount { get; }

        public IDisposable Subscribe(IObserver<IChangeSet<IMessageModel, MessageId>> observer) =>
            _records.Connect().Transform(record => record.AsModel()).Subscribe(observer);

        public void Remove(IMessageModel message) => _records.RemoveKey(message.Id);

        private void Load()
        {
            List<MCRecordData> records = _ncp.FetchRecords().Where(IsInboxMessage).ToList();
            _records.Edit(cache =>
            {
                cache.RemoveKeys(cache.Keys.Except(records.Select(MessageId.From)).ToList());
                foreach (MCRecordData record in records)
                {
                    var known = cache.Lookup(MessageId.From(record));
                    IMessageRecord message = (known.HasValue ? known.Value : _recordFactory.Create(record))
                        .SetReceived(LocalTime(record.MessageCreateTimeStamp))
                        .SetExpiration(LocalTime(record.MessageExpirationTimeStamp))
                        .SetSubject(record.MessageSubject)
                        .SetCategory(EnumValues.GetAll<Category>().FirstOrDefault(c => string.Equals(c.ToString(), record.MessageCategory, StringComparison.OrdinalIgnoreCase)))
                        .SetIsRead(string.Equals(record.MessageState, nameof(MessageState.Read), StringComparison.OrdinalIgnoreCase));
                    if (!known.HasValue)
                    {
                        cache.AddOrUpdate(message);
                    }
                }
            });
        }

        /// <summary>
        /// A missing state counts as deleted; the timestamps are Unix milliseconds.
        /// </summary>
        private bool IsInboxMessage(MCRecordData record) =>
            string.Equals(record.MessageMode, "INBOX", StringComparison.OrdinalIgnoreCase)
            && record.MessageViewableState
            && record.MessageState != null
            && !string.Equals(record.MessageState, nameof(MessageState.Deleted), StringComparison.OrdinalIgnoreCase)
            && DateTimeOffset.FromUnixTimeMilliseconds(record.MessageExpirationTimeStamp).UtcDateTime > _clock.UtcNow;

        private static DateTime LocalTime(long timestamp) => DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
    }
}
