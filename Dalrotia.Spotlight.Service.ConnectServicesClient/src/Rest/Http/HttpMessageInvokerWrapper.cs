/*
 * Adapts a framework HttpMessageInvoker to the IHttpMessageInvoker abstraction and wraps its
 * responses.
 */
using Dalrotia.Common.Guards;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public class HttpMessageInvokerWrapper : IHttpMessageInvoker
    {
        private readonly HttpMessageInvoker _invoker;

        public HttpMessageInvokerWrapper(HttpMessageInvoker invoker)
        {
            _invoker = invoker;
        }

        public async Task<IHttpResponseMessage> SendAsync(IHttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The request must be a real HttpRequestMessage, such as HttpRequestMessageWrapper.
            // Any other IHttpRequestMessage implementation is rejected by the guard.
            var requestMessage = Guard.IsOfType<HttpRequestMessage>(request, nameof(request));
            var responseMessage = await _invoker.SendAsync(requestMessage, cancellationToken);
            // The raw response is wrapped so callers see only the IHttpResponseMessage interface.
            return new HttpResponseMessageWrapper(responseMessage);
        }
    }
}
