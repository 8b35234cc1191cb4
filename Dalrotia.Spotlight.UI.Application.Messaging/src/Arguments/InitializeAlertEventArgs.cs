using System;
using Dalrotia.Spotlight.UI.Application.Messaging.Logic;
using Dalrotia.Oxygen.Ncp.Bridge.Api;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    /// <summary>
    ///     The event args of the initialize alert event.
    /// </summary>
    public class InitializeAlertEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the message id and the position requested when the alert is initialized.
        /// </summary>
        public InitializeAlertEventArgs(string messageId, NcpAlertPosition position)
        {
            MessageId = messageId;
            Position = position;
        }

        public string MessageId { get; }

        public NcpAlertPosition Position { get; }

        /// <summary>
        ///     The NCP result of the initialize alert operation.
        /// </summary>
        public Status Result { get; set; }
    }
}
