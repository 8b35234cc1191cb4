/*
 * Exposes a framework HttpResponseMessage through IHttpResponseMessage.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public class HttpResponseMessageWrapper : IHttpResponseMessage
    {
        private readonly System.Net.Http.HttpResponseMessage _message;

        public HttpResponseMessageWrapper(System.Net.Http.HttpResponseMessage message)
        {
            _message = message;
        }

        public HttpStatusCode StatusCode => _message.StatusCode;
        public HttpResponseHeaders Headers => _message.Headers;
        /// <summary>
        /// Returns null when the response has no content object.
        /// </summary>
        public async Task<string> GetContentAsStringAsync() => _message.Content == null ? null : await _message.Content.ReadAsStringAsync();
    }
}
