/*
 * Toggles whether a WPF Window is listed in Alt-Tab.
 */
using System.Windows;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    public interface ITaskBarHider
    {
        void HideFromAltTab(Window window);
        void ShowInAltTab(Window window);
    }
}
