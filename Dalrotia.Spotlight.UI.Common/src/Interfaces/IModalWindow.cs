/*
 * A modal window that can be shown and closed; its content height and width default to zero.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Interfaces
{
    public interface IModalWindow
    {
        event EventHandler Closed;
        void Show();
        void SetContent(object content, double height = 0d, double width = 0d);
        void Close();
    }
}
