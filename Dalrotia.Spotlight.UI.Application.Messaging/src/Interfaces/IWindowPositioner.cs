using System.Windows;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// Determines window position for the message windows.
    /// </summary>
    public interface IWindowPositioner
    {
        /// <summary>
        /// Takes the window size so the window can be aligned to the far edges of the work area.
        /// </summary>
        Point GetMessageAreaPosition(Size windowSize);
    }
}
