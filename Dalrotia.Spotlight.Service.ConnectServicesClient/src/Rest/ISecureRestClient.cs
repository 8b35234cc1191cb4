/*
 * A REST client with no authorization parameter: callers pass only a method and an address, plus a
 * payload in one overload. Both overloads return a Result holding a response value or a RestError.
 */
using Dalrotia.Functional;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    public interface ISecureRestClient
    {
        Task<Result<TResponse, RestError>> SendAsync<TRequest, TResponse>(HttpMethod method, Uri uri, TRequest payload);

        Task<Result<TResponse, RestError>> SendAsync<TResponse>(HttpMethod method, Uri uri);

    }
}
