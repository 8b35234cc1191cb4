/*
 * A read-only view of an outgoing HTTP request: method, address, authorization header, header
 * collection, and the payload read asynchronously as a string.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public interface IHttpRequestMessage
    {
        HttpMethod Method { get; }

        Uri RequestUri { get; }

        AuthenticationHeaderValue Authorization { get; }

        HttpRequestHeaders Headers { get; }

        Task<string> GetPayloadAsStringAsync();
    }
}
