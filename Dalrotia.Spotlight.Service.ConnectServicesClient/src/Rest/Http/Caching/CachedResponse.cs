/*
 * Presents a cached body as an HTTP response: status is always OK, content is an already completed
 * task, and an X-Cache header marks it as a cache hit.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http.Caching
{
    public class CachedResponse : IHttpResponseMessage
    {
        private readonly Task<string> _content;

        public HttpStatusCode StatusCode { get; } = HttpStatusCode.OK;
        public HttpResponseHeaders Headers { get; } = HttpHeadersExtensions.CreateEmptyResponseHeaders();

        public CachedResponse(string content)
        {
            _content = Task.FromResult(content);
            Headers.Add("X-Cache", "HIT from Spotlight");
        }

        public Task<string> GetContentAsStringAsync()
        {
            return _content;
        }
    }
}
