/*
 * Bindable content view model: it extends INotifyPropertyChanged and exposes one IsContentRendered
 * flag.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Content
{
    internal interface IMessageContentViewModel
        : INotifyPropertyChanged
    {
        bool IsContentRendered { get; }
    }
}
