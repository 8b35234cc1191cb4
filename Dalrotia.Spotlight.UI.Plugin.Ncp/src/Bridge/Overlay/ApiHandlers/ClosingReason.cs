/*
 * Immutable pair raised when an alert closes: the message id must be non-blank, while the reason
 * is stored as given, null included.
 */
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    internal sealed class ClosingReason
    {
        public string MessageId { get; }

        public string Reason { get; }

        public ClosingReason(string messageId, string reason)
        {
            MessageId = Guard.NotNullOrWhitespace(messageId, nameof(messageId));
            Reason = reason;
        }
    }
}
