/*
 * Serves the current access token as the account's bearer token, reading it from the token
 * provider on each access.
 */
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Service.Core.Account;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Account
{
    [ExportEx(typeof(IUserAccount))]
    public class UserAccountProvider : IUserAccount
    {
        private readonly IReadOnlyOAuthTokenProvider _tokenProvider;

        public UserAccountProvider(IReadOnlyOAuthTokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        /// <summary>
        /// A null provider short-circuits the whole chain to null.
        /// </summary>
        public string BearerToken => _tokenProvider?.GetToken().Select(token => token.AccessToken).ValueOrDefault();
    }
}
