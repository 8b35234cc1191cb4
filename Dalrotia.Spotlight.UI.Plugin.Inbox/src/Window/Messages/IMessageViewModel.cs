/*
 * Bindable, selectable and disposable view model for one message in the list. It exposes the
 * received and expiry dates both as DateTime values and as display text. It also gives the
 * subject, category and read state, a separate delete action, a sequence of further actions, and
 * the view model for the message content.
 */
using Dalrotia.Spotlight.UI.Plugin.Inbox.Data;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content;
using Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Selection;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages
{
    internal interface IMessageViewModel
        : INotifyPropertyChanged
        , ISelectable
        , System.IDisposable
    {
        System.DateTime ReceivedDate { get; }
        string ReceivedDateText { get; }
        System.DateTime ExpirationDate { get; }
        string ExpirationDateText { get; }
        string Subject { get; }
        Category Category { get; }
        bool IsRead { get; }
        IMessageActionViewModel DeleteAction { get; }
        IEnumerable<IMessageActionViewModel> Actions { get; }
        IMessageContentViewModel Content { get; }
    }
}
