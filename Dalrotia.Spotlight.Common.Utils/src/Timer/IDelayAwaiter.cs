using System.Threading;
using System.Threading.Tasks;
// ReSharper disable MustUseReturnValue

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public interface IDelayAwaiter
    {
        Task DelayAsync();

        Task DelayAsync(CancellationToken cancellationToken);

        /// <summary>
        /// This is the synchronous counterpart and blocks the calling thread for the whole delay.
        /// </summary>
        void Delay();

        /// <summary>
        /// Restarts the calculation of the timespan that waits for the next delay. <br/>
        /// For the exponential backoff, this will reset the minimum boundary<br/>
        /// for the non-random delay back to the initial value.
        /// </summary>
        void Reset();
    }
}
