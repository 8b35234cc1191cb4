/*
 * Sends REST requests through an IRestClient and always attaches the one OAuth token given at
 * construction as the auth header. Unlike SecureRestClient, it never fetches a new token and never
 * retries when the backend rejects the token.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    internal class FixedTokenRestClient : ISecureRestClient
    {
        private readonly IRestClient _restClient;
        /// <summary>
        /// This token is never replaced, so every request for the life of this instance sends the
        /// same token, even after it expires.
        /// </summary>
        private readonly OAuthToken _authToken;

        public FixedTokenRestClient(IRestClient restClient, OAuthToken authToken)
        {
            _restClient = restClient;
            _authToken = authToken;
        }

        public Task<Result<TResponse, RestError>> SendAsync<TRequest, TResponse>(HttpMethod method, System.Uri uri, TRequest payload)
            => _restClient.SendAsync<TRequest, TResponse>(method, uri, payload, _authToken.ToAuthHeader());

        public Task<Result<TResponse, RestError>> SendAsync<TResponse>(HttpMethod method, System.Uri uri)
            => _restClient.SendAsync<TResponse>(method, uri, _authToken.ToAuthHeader());
    }
}
