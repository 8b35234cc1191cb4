/*
 * Contract for view models of built-in message content. It exposes a settable window position and
 * size, read-only title and subtitle text with subheader visibility and text size, the
 * notification type, an icon and a close command.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels;
using Dalrotia.Spotlight.UI.Common.Enumerations;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface IBuiltinContentViewModel : IMessagingViewModel, IClosedAware
    {
        double Top { get; set; }
        double Left { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        string Title { get; }
        string Subtitle { get; }
        bool IsSubheaderVisible { get; }
        double SubtitleTextSize { get; }
        NotificationType NotificationType { get; }
        IIconViewModel Icon { get; }
        ICommand CloseCommand { get; }
    }
}
