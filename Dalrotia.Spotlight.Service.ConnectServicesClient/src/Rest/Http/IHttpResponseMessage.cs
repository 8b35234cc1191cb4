/*
 * A read-only view of an HTTP response: status code, headers, and the content read asynchronously
 * as a string.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public interface IHttpResponseMessage
    {
        HttpStatusCode StatusCode { get; }

        HttpResponseHeaders Headers { get; }

        Task<string> GetContentAsStringAsync();
    }
}
