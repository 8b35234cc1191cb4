/*
 * Builds request messages, serializing the payload to JSON unless it is already a string.
 */
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using System;
using System.Net.Http.Headers;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    [ExportEx(typeof(IHttpRequestMessageFactory), IfAlreadyExported.AppendNotKeyed)]
    public class HttpRequestMessageFactory : IHttpRequestMessageFactory
    {
        private readonly IJsonConverter _jsonConverter;

        public HttpRequestMessageFactory(IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public IHttpRequestMessage Create<T>(System.Net.Http.HttpMethod method, Uri uri, T payload, AuthenticationHeaderValue authHeader = null)
        {
            // A string payload is sent as-is instead of being JSON-encoded, so "abc" goes out as
            // abc, not "abc". A null string gives a request with no body.
            var payloadAsString = typeof(T) == typeof(string) ? payload as string : _jsonConverter.SerializeObject(payload);
            return new HttpRequestMessageWrapper(method, uri, payloadAsString, authHeader);
        }
    }
}
