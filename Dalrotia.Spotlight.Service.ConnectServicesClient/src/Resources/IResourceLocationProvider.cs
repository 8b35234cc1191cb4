/*
 * Looks up a resource location asynchronously by host and path; the Maybe result lets callers
 * handle the case where no location comes back.
 */
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp;
using Dalrotia.Spotlight.Common.Utils.Exceptions;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    public interface IResourceLocationProvider
    {
        Task<Maybe<Resource<ResourceLocation>>> GetResourceLocationAsync(string host, string path);
    }
}
