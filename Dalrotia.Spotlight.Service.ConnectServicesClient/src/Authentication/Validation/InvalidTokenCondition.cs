/*
 * Decides whether a cached token container is unusable, judged by its access token and expiration
 * date.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation
{
    [ExportEx(typeof(IInvalidTokenCondition))]
    internal class InvalidTokenCondition : IInvalidTokenCondition
    {
        private readonly IClock _clock;
        public InvalidTokenCondition(IClock clock)
        {
            _clock = clock;
        }

        public bool IsInvalidToken(OAuthTokenContainer container)
        {
            // The null-conditional chain makes a null container or token count as invalid before
            // ExpirationDate is read; an expiration one second in the past also counts.
            return string.IsNullOrWhiteSpace(container?.Token?.AccessToken) || container.ExpirationDate < _clock.UtcNow;
        }
    }
}
