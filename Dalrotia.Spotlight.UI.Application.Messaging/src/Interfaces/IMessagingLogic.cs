using System;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    /// Logic that handles displaying message windows. 
    /// </summary>
    public interface IMessagingLogic
    {
        /// <summary>
        /// Raised once every message window has been closed.
        /// </summary>
        event EventHandler<EventArgs> AllWindowsClosed;

        /// <summary>
        /// Pops up the message windows.
        /// </summary>
        /// <returns>true if any of the messages was loaded, false if no message has been displayed</returns>
        bool DisplayMessages();
    }
}
