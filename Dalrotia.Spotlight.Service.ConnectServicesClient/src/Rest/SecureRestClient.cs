/*
 * Sends REST requests with a token from the token provider. When the backend reports that token as
 * invalid, it marks the token expired and sends once more with a newly fetched token. Both public
 * overloads build a closure over the same rest client call and hand it to the shared retry loop.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    [ExportEx(typeof(ISecureRestClient), IfAlreadyExported.AppendNotKeyed)]
    internal class SecureRestClient : ISecureRestClient
    {
        private readonly IRestClient _restClient;
        private readonly IOAuthTokenProvider _tokenProvider;

        public SecureRestClient(IRestClient restClient, IOAuthTokenProvider tokenProvider)
        {
            _restClient = restClient;
            _tokenProvider = tokenProvider;
        }

        public Task<Result<TResponse, RestError>> SendAsync<TResponse>(HttpMethod method, System.Uri uri)
            => SendWithTokenAsync(token => _restClient.SendAsync<TResponse>(method, uri, token.ToAuthHeader()));

        public Task<Result<TResponse, RestError>> SendAsync<TRequest, TResponse>(HttpMethod method, System.Uri uri, TRequest payload)
            => SendWithTokenAsync(token => _restClient.SendAsync<TRequest, TResponse>(method, uri, payload, token.ToAuthHeader()));

        /// <summary>
        /// A fresh token is fetched on each pass, so after a token is marked expired the next pass
        /// gets another one. The loop retries once; if the backend also reports the second token
        /// invalid, that error is returned to the caller.
        /// </summary>
        private async Task<Result<TResponse, RestError>> SendWithTokenAsync<TResponse>(System.Func<OAuthToken, Task<Result<TResponse, RestError>>> resultProvider)
        {
            var retried = false;
            while (true)
            {
                // The token is fetched on every pass.
                var token = await _tokenProvider.GetTokenAsync();
                var result = await resultProvider(token);
                // A success always proceeds. Only errors are inspected.
                var actionType = result.Match(
                    value => ActionType.Proceed,
                    error => HandleError(error, token));

                // This allows at most one retry. A second Retry is returned to the caller as the
                // result.
                if (actionType == ActionType.Retry && !retried)
                {
                    retried = true;
                    continue;
                }

                return result;
            }
        }

        private ActionType HandleError(RestError error, OAuthToken token)
        {
            // Only an OAuthError flagged as an invalid token triggers a retry. Other errors, such
            // as connection failures, are returned at once.
            if (!(error is OAuthError oAuthError) || !oAuthError.IsTokenInvalid)
                return ActionType.Proceed;

            // Only this specific token is marked expired.
            _tokenProvider.MarkAsExpired(token);
            return ActionType.Retry;
        }

        /// <summary>
        /// This is the outcome of inspecting one pass: return the result, or fetch a new token and
        /// try again.
        /// </summary>
        private enum ActionType
        {
            Proceed,
            Retry
        }
    }
}
