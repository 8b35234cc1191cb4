/*
 * Wraps a WPF ImageSource as an icon view model, so a ready image can be bound wherever an
 * IIconViewModel is expected.
 */
using System.Windows.Media;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;

namespace Dalrotia.Spotlight.UI.Application.Messaging.ViewModels
{
    public sealed class ApplicationIcon : IIconViewModel
    {
        public ApplicationIcon(ImageSource icon)
        {
            Icon = icon;
        }

        public ImageSource Icon { get; }
    }
}
