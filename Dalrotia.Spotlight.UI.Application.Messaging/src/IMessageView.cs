/*
 * The minimal window surface returned by message window factories: show, close, its Dispatcher and
 * a settable data context.
 */
using System.Windows.Threading;

namespace Dalrotia.Spotlight.UI.Application.Messaging
{
    public interface IMessageView
    {
        void Show();
        void Close();
        Dispatcher Dispatcher { get; }
        object DataContext { get; set; }
    }
}
