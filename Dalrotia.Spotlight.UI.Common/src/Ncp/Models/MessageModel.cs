/*
 * Holds an immutable bundle of a message id, its bridge script, web content and native bridge for
 * display. Each constructor argument goes through Guard.NotNull before it is stored.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Oxygen.Ncp.Bridge;

namespace Dalrotia.Spotlight.UI.Common.Ncp.Models
{
    public sealed class MessageModel : IMessageModel
    {
        public MessageModel(MessageId messageId,
                            string bridgeScript,
                            IWebContent content,
                            INativeBridge bridge)
        {
            MessageId = Guard.NotNull(messageId, nameof(messageId));
            BridgeScript = Guard.NotNull(bridgeScript, nameof(bridgeScript));
            Content = Guard.NotNull(content, nameof(content));
            Bridge = Guard.NotNull(bridge, nameof(bridge));
        }

        public MessageId MessageId { get; }

        public string BridgeScript { get; }

        public IWebContent Content { get; }

        public INativeBridge Bridge { get; }
    }
}
