using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Waits for a condition by checking it every interval; true once it holds, false when the
    /// timeout passes or the token is cancelled first. ConditionAwaiter is the implementation.
    /// </summary>
    public interface IConditionAwaiter
    {
        bool Await(Func<bool> condition, TimeSpan timeout, TimeSpan interval, CancellationToken cancellationToken = default);

        Task<bool> AwaitAsync(Func<bool> condition, TimeSpan timeout, TimeSpan interval, CancellationToken cancellationToken = default);
    }
}
