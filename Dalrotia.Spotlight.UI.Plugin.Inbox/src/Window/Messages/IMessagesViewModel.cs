/*
 * Disposable list view model holding the message collection, a settable selected message and an
 * emptiness flag.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages
{
    internal interface IMessagesViewModel
        : System.IDisposable
    {
        ICollection<IMessageViewModel> Messages { get; }
        IMessageViewModel SelectedMessage { get; set; }
        bool IsEmpty { get; }
    }
}
