using System;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge.Api;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Arguments
{
    /// <summary>
    ///     The event args of the close alert event.
    /// </summary>
    public class CloseAlertEventArgs : EventArgs
    {
        /// <summary>
        /// Throws if messageId is null, empty or whitespace. closingReason is not checked.
        /// </summary>
        public CloseAlertEventArgs(string messageId, string closingReason)
        {
            MessageId = Guard.NotNullOrWhitespace(messageId, nameof(messageId));
            ClosingReason = closingReason;
        }

        public string MessageId { get; }

        public string ClosingReason { get; }

        /// <summary>
        ///     The status of the close alert operation
        /// </summary>
        public Status Result { get; set; }
    }
}
