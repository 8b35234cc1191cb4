/*
 * Carries a close-alert request to subscribers and their answer back: the guarded message id and
 * the reason go in, and Result comes out.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge.Api;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler
{
    public class CloseAlertEventArgs : EventArgs
    {
        public string MessageId { get; }

        public string ClosingReason { get; }

        /// <summary>
        /// Set by a subscriber while the event runs; NcpAlertApiHandler returns it as the reply
        /// payload.
        /// </summary>
        public Status Result { get; set; }

        public CloseAlertEventArgs(string messageId, string closingReason)
        {
            MessageId = messageId.NotNullOrWhitespace(nameof(messageId));
            ClosingReason = closingReason;
        }
    }
}
