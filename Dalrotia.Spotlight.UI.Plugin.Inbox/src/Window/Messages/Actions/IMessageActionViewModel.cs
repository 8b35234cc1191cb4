/*
 * Contract for a disposable message action that exposes an ICommand to run it and a description
 * text.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Window.Messages.Actions
{
    internal interface IMessageActionViewModel
        : System.IDisposable
    {
        ICommand Command { get; }
        string Description { get; }
    }
}
