/*
 * Extends HttpRequestMessage so it can be sent by the framework invoker, while also exposing the
 * fields that logging and caching read through IHttpRequestMessage.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public class HttpRequestMessageWrapper : HttpRequestMessage, IHttpRequestMessage
    {
        public HttpRequestMessageWrapper(HttpMethod method, Uri uri, string payload = null, AuthenticationHeaderValue authHeader = null)
        {
            Method = method;
            RequestUri = uri;
            Authorization = authHeader;
            // No Content is attached when there is no payload. StringContent defaults to
            // text/plain with UTF-8.
            Content = payload == null ? null : new StringContent(payload);
            // Sets Connection: close, so the server is asked not to keep the connection alive
            // after this request.
            Headers.ConnectionClose = true;
        }

        /// <summary>
        /// Explicit interface members forward to the inherited HttpRequestMessage properties.
        /// </summary>
        System.Net.Http.HttpMethod IHttpRequestMessage.Method { get => Method; }

        Uri IHttpRequestMessage.RequestUri { get => RequestUri; }

        HttpRequestHeaders IHttpRequestMessage.Headers => Headers;

        /// <summary>
        /// Facilitates construction of request message.
        /// </summary>
        public AuthenticationHeaderValue Authorization
        {
            get => Headers.Authorization;
            set => Headers.Authorization = value;
        }

        /// <summary>
        /// Returns null when there is no body, and this is distinct from an empty string.
        /// </summary>
        public async Task<string> GetPayloadAsStringAsync() => Content == null ? null : await Content.ReadAsStringAsync();
    }
}
