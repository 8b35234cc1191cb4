using System;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// The condition is checked at once and then after each interval; the synchronous form blocks
    /// the calling thread between checks, the asynchronous one does not.
    /// </summary>
    [ExportEx(typeof(IConditionAwaiter))]
    public class ConditionAwaiter : IConditionAwaiter
    {
        public bool Await(Func<bool> condition, TimeSpan timeout, TimeSpan interval, CancellationToken cancellationToken = default)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed >= timeout || cancellationToken.WaitHandle.WaitOne(interval))
                {
                    return false;
                }
            }

            return true;
        }

        public async Task<bool> AwaitAsync(Func<bool> condition, TimeSpan timeout, TimeSpan interval, CancellationToken cancellationToken = default)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed >= timeout || cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                try
                {
                    await Task.Delay(interval, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
