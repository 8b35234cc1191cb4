/*
 * Builds a retry policy bounded by a given number of attempts.
 */
namespace Dalrotia.Spotlight.Common.Utils.Retries
{
    public interface IRetryPolicyFactory
    {
        IRetryPolicy Create(int maxAttemptsCount);
    }
}
