using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Selection;
using DryIocAttributes;
using DynamicData;
using DynamicData.Binding;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages
{
    /// <summary>
    /// The messages of one inbox window: a view model for each message of the feed, and the one the
    /// user selected. Disposing it disposes the message view models.
    /// </summary>
    [ExportEx(typeof(IMessagesViewModel))]
    [Reuse(ReuseType.Transient)]
    internal sealed class MessagesViewModel : DisposableViewModel, IMessagesViewModel
    {
        private readonly ObservableCollectionExtended<IMessageViewModel> _messages = new ObservableCollectionExtended<IMessageViewModel>();
        private readonly ISelector<IMessageViewModel> _selector;

        public MessagesViewModel(
            IMessagesFeed feed,
            IFactory<IMessageModel, IMessageViewModel> messageFactory,
            ISelector<IMessageViewModel> selector,
            [Import("UiScheduler")] IScheduler uiScheduler)
        {
            _selector = selector;

            // The view models are made before the switch to the UI thread, which only binds them.
            AddAnchor(feed
                .Transform(messageFactory.Create)
                .ObserveOn(uiScheduler)
                .Bind(_messages)
                .DisposeMany()
                .Subscribe(_ => RaisePropertyChanged(nameof(IsEmpty))));
        }

        public ICollection<IMessageViewModel> Messages => _messages;

        public IMessageViewModel SelectedMessage
        {
            get => _selector.GetSelection();
            set
            {
                _selector.Select(value);
                RaisePropertyChanged();
            }
        }

        public bool IsEmpty => _messages.Count == 0;
    }
}
