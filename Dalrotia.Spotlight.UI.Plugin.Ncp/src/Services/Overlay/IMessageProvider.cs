/*
 * Fetches the message model for a message id asynchronously, returning a Maybe that may hold no
 * model.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.UI.Common.Ncp.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Services.Overlay
{
    internal interface IMessageProvider
    {
        Task<Maybe<IMessageModel>> GetMessageAsync(MessageId messageId);
    }
}
