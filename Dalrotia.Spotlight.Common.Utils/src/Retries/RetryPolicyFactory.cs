/*
 * Builds a new RetryPolicy on each call, so handlers and delays registered on one policy never
 * affect another.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Retries
{
    [ExportEx(typeof(IRetryPolicyFactory))]
    public class RetryPolicyFactory : IRetryPolicyFactory
    {
        public IRetryPolicy Create(int maxAttemptsCount)
        {
            return new RetryPolicy(maxAttemptsCount);
        }
    }
}
