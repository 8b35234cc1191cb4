/*
 * Builds a request from a method, an address and a payload of any type; the authorization header
 * defaults to null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    public interface IHttpRequestMessageFactory
    {
        IHttpRequestMessage Create<T>(HttpMethod method, Uri uri, T payload, AuthenticationHeaderValue authHeader = null);
    }
}
