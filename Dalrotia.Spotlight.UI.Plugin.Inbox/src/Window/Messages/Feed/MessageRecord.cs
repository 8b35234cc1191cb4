using System;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Services;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed
{
    /// <summary>
    /// One inbox message as the feed keeps it: the feed sets its values from the service's record,
    /// the inbox reads them through the model. Its page is made once, from the first record.
    /// </summary>
    [ExportEx(typeof(IMessageRecord))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MessageRecord : IMessageRecord, IMessageModel
    {
        private readonly UpdatableObservableProperty<DateTime> _received = new UpdatableObservableProperty<DateTime>(default);
        private readonly UpdatableObservableProperty<DateTime> _expiration = new UpdatableObservableProperty<DateTime>(default);
        private readonly UpdatableObservableProperty<string> _subject = new UpdatableObservableProperty<string>(null);
        private readonly UpdatableObservableProperty<Category> _category = new UpdatableObservableProperty<Category>(default);
        private readonly UpdatableObservableProperty<bool> _isRead = new UpdatableObservableProperty<bool>(false);
        private readonly IMessageStateService _stateService;

        public MessageRecord(MCRecordData record, IMessageContentFactory contentFactory, IMessageStateService stateService)
        {
            _stateService = stateService;
            Content = contentFactory.Create(record);
            Id = Content.Content.MessageId;
        }

        public MessageId Id { get; }

        public IMessageContentModel Content { get; }

        public ObservableProperty<DateTime> Received => _received;

        public ObservableProperty<DateTime> Expiration => _expiration;

        public ObservableProperty<string> Subject => _subject;

        public ObservableProperty<Category> Category => _category;

        public ObservableProperty<bool> IsRead => _isRead;

        public IMessageRecord SetReceived(DateTime value) => Set(_received, value);

        public IMessageRecord SetExpiration(DateTime value) => Set(_expiration, value);

        public IMessageRecord SetSubject(string value) => Set(_subject, value);

        public IMessageRecord SetCategory(Category value) => Set(_category, value);

        public IMessageRecord SetIsRead(bool value) => Set(_isRead, value);

        public IMessageModel AsModel() => this;

        /// <summary>
        /// The message shows as read once its saved state comes back from the service.
        /// </summary>
        public void MarkAsRead()
        {
            if (!_isRead.Value)
            {
                _stateService.Update(Id, MessageState.Read);
            }
        }

        public void Dispose()
        {
            _received.Dispose();
            _expiration.Dispose();
            _subject.Dispose();
            _category.Dispose();
            _isRead.Dispose();
        }

        private IMessageRecord Set<T>(UpdatableObservableProperty<T> property, T value)
        {
            property.Update(value);
            return this;
        }
    }
}
