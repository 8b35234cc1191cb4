/*
 * Turns a request into text asynchronously, for use by logging.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging
{
    public interface IHttpRequestSerializer
    {
        Task<string> SerializeAsync(IHttpRequestMessage request);
    }
}
