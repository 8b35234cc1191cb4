/*
 * Authentication strategy that makes no request: it wraps a token received at construction and
 * hands back that same object, as an already completed task, on every call.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    // Token is already supplied, so return this token.
    internal class ValidTokenStrategy : IAuthenticationStrategy
    {
        private readonly OAuthToken _existingToken;

        public ValidTokenStrategy(OAuthToken existingToken)
        {
            _existingToken = existingToken;
        }

        public Task<OAuthToken> GetPermanentTokenAsync()
        {
            return Task.FromResult(_existingToken);
        }
    }
}
