using DryIocAttributes;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Oxygen.Common
{
    [ExportEx(typeof(IOxygenHttpClient), IfAlreadyExported.Keep)]
    public class OxygenHttpClient : IOxygenHttpClient
    {
        private readonly HttpClient _client;
        private readonly IUserAgentProvider _userAgentProvider;

        public OxygenHttpClient(
            IOxygenConfiguration configuration,
            IOxygenHttpMessageHandlerFactory handlerFactory,
            IUserAgentProvider userAgentProvider)
        {
            _userAgentProvider = userAgentProvider;
            _client = new HttpClient(handlerFactory.GetMessageHandler(configuration), true);
        }

        public TimeSpan Timeout
        {
            get => _client.Timeout;
            set => _client.Timeout = value;
        }

        public bool? ConnectionClose
        {
            get => _client.DefaultRequestHeaders.ConnectionClose;
            set => _client.DefaultRequestHeaders.ConnectionClose = value;
        }

        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content }, cancellationToken);
        }

        public Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content });
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            return SendAsync(request, CancellationToken.None);
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.TryAddWithoutValidation("User-Agent", _userAgentProvider.UserAgent);
            return _client.SendAsync(request, cancellationToken);
        }

        public void CancelPendingRequests()
        {
            _client.CancelPendingRequests();
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
