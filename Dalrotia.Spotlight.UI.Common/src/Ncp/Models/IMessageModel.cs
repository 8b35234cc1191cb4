/*
 * Bundles a message's id, a bridge script, its web content and the native bridge object.
 */
using Dalrotia.Oxygen.Ncp.Bridge;
using Dalrotia.Spotlight.UI.Common.Ncp.Data;
using Dalrotia.Spotlight.UI.Common.Web;

namespace Dalrotia.Spotlight.UI.Common.Ncp.Models
{
    public interface IMessageModel
    {
        MessageId MessageId { get; }
        string BridgeScript { get; }
        IWebContent Content { get; }
        INativeBridge Bridge { get; }
    }
}
