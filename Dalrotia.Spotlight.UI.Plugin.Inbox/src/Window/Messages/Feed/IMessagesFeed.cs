/*
 * Observable feed that emits DynamicData change sets of IMessageModel keyed by MessageId, with a
 * reactive unread-message count alongside.
 */
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using DynamicData;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Feed
{
    internal interface IMessagesFeed
        : IObservable<IChangeSet<IMessageModel, MessageId>>
    {
        IReactiveProperty<int> UnreadCount { get; }
    }
}
