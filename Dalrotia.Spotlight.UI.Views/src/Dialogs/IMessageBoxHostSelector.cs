using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    /// <summary>
    /// Picks the host that shows a message dialog: the open modal window, or the main content.
    /// </summary>
    public interface IMessageBoxHostSelector
    {
        IMessageBoxHost GetCurrent();
    }
}
