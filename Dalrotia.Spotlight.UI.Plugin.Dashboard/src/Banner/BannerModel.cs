/*
 * Holds the four things a banner uses (a message id, a bridge script, web content and a native
 * bridge) as an object whose values are set once and read through the interface.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.UI.Common.Web;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner
{
    internal interface IBannerModel
    {
        MessageId MessageId { get; }

        string BridgeScript { get; }

        IWebContent Content { get; }

        INativeBridge Bridge { get; }
    }

    internal sealed class BannerModel : IBannerModel
    {
        public BannerModel(MessageId messageId, string bridgeScript, IWebContent content, INativeBridge bridge)
        {
            // Each argument is passed through Guard.NotNull before it is stored, and these
            // getter-only properties can be assigned only here, so they never change afterwards.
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
