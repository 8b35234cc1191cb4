namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    /// <summary>
    /// The delete action of one message: the view model and what it does.
    /// </summary>
    internal interface IDeleteMessageViewModel : IMessageActionViewModel
    {
    }

    internal interface IDeleteMessageActionModel
    {
        void Delete();
    }

    /// <summary>
    /// The mark-as-unread action of one message: the view model and what it does.
    /// </summary>
    internal interface IMarkMessageAsUnreadViewModel : IMessageActionViewModel
    {
    }

    internal interface IMarkMessageAsUnreadActionModel
    {
        void MarkAsUnread();
    }
}
