using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages
{
    /// <summary>
    /// One message in the inbox list: its model's values, its actions and its page. Selecting it
    /// marks it read.
    /// </summary>
    [ExportEx(typeof(IMessageViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MessageViewModel : DisposableViewModel, IMessageViewModel
    {
        private readonly IMessageModel _model;
        private readonly ITranslationManager _translationManager;

        public MessageViewModel(
            IMessageModel model,
            IFactory<IMessageModel, IDeleteMessageActionModel> deleteModelFactory,
            IFactory<IDeleteMessageActionModel, IDeleteMessageViewModel> deleteFactory,
            IFactory<IMessageModel, IMarkMessageAsUnreadActionModel> markAsUnreadModelFactory,
            IFactory<IMarkMessageAsUnreadActionModel, IMarkMessageAsUnreadViewModel> markAsUnreadFactory,
            IFactory<IMessageContentModel, IMessageContentViewModel> contentFactory,
            ITranslationManager translationManager)
        {
            _model = model;
            _translationManager = translationManager;

            DeleteAction = deleteFactory.Create(deleteModelFactory.Create(model));
            Actions = new IMessageActionViewModel[] { markAsUnreadFactory.Create(markAsUnreadModelFactory.Create(model)), DeleteAction };
            Content = contentFactory.Create(model.Content);

            AddAnchors(Actions);
            AddAnchors(
                (IDisposable)Content,
                Follow(model.Received, nameof(ReceivedDate), nameof(ReceivedDateText)),
                Follow(model.Expiration, nameof(ExpirationDate), nameof(ExpirationDateText)),
                Follow(model.Subject, nameof(Subject)),
                Follow(model.Category, nameof(Category)),
                Follow(model.IsRead, nameof(IsRead)));
        }

        public DateTime ReceivedDate => _model.Received.Value;

        public string ReceivedDateText => DateText("InboxMessageReceived", ReceivedDate);

        public DateTime ExpirationDate => _model.Expiration.Value;

        public string ExpirationDateText => DateText("InboxMessageExpires", ExpirationDate);

        public string Subject => _model.Subject.Value;

        public Category Category => _model.Category.Value;

        public bool IsRead => _model.IsRead.Value;

        public IMessageActionViewModel DeleteAction { get; }

        public IEnumerable<IMessageActionViewModel> Actions { get; }

        public IMessageContentViewModel Content { get; }

        public void Select() => _model.MarkAsRead();

        private IDisposable Follow<T>(IObservable<T> value, params string[] properties) =>
            value.Subscribe(_ => Array.ForEach(properties, RaisePropertyChanged));

        private string DateText(string key, DateTime date) => $"{_translationManager.Translate(key)} {date.ToShortDateString()}";
    }
}
