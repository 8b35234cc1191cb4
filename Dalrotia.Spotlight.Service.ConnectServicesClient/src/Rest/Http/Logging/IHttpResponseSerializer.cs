/*
 * Turns a response into text asynchronously, for use by logging.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Logging
{
    public interface IHttpResponseSerializer
    {
        Task<string> SerializeAsync(IHttpResponseMessage response);
    }
}
