/*
 * An HTTP client that returns Result values: one overload sends no body, and the other sends a
 * typed request body. Both take an optional authorization header that defaults to null.
 */
using Dalrotia.Functional;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    public interface IRestClient
    {
        Task<Result<TResponse, RestError>> SendAsync<TResponse>(HttpMethod method, Uri uri, AuthenticationHeaderValue authHeader = null);

        Task<Result<TResponse, RestError>> SendAsync<TRequest, TResponse>(HttpMethod method, Uri uri, TRequest request, AuthenticationHeaderValue authHeader = null);
    }
}
