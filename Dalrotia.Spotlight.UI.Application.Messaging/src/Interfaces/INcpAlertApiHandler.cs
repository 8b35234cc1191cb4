using System;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Interfaces
{
    /// <summary>
    ///     <see cref="INcpAlertApiHandler" /> invokes specific events based on messages that follow
    ///     the NCP TS v1.0 - Message flow.
    /// </summary>
    public interface INcpAlertApiHandler
    {
        event EventHandler<InitializeAlertEventArgs> InitializeAlertInvoked;
        event EventHandler<CloseAlertEventArgs> CloseAlertInvoked;
        event EventHandler<DisplayAlertEventArgs> DisplayAlertInvoked;
        event EventHandler<EventArgs> MinimizeAlertInvoked;
        event EventHandler DragMoveInvoked;

        /// <summary>
        ///     Handles the message flow following the NCP TS v1.0 - Message flow.
        /// </summary>
        /// <param name="args">The incoming message.</param>
        /// <returns>A message result if the NCP message flow isn't closed.</returns>
        MessageBase Process(AlertApiMessage args);
    }
}
