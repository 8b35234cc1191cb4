/*
 * Builds delay awaiters that wait a growing interval between retries, with optional random jitter.
 * The factory passes a doubling rule and a RandomTimeSpan to IncreasingDelayAwaiter. Each Delay or
 * DelayAsync call waits the current delay plus jitter kept between zero and the maximum, then
 * advances the delay, capped at the maximum. A compare-and-swap lock lets only one of several
 * overlapping calls advance the delay, while the others still wait. Reset returns the delay to its
 * initial value.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    [ExportEx(typeof(IDelayAwaiterFactory))]
    public class DelayAwaiterFactory : IDelayAwaiterFactory
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IThread _thread;

        public DelayAwaiterFactory(ITaskRunner taskRunner, IThread thread)
        {
            _taskRunner = taskRunner;
            _thread = thread;
        }

        public IDelayAwaiter CreateConstantDelay(TimeSpan delay)
        {
            // An initial delay equal to the maximum and zero jitter make every wait the same
            // length, because RandomTimeSpan(0, 0) always returns zero.
            return CreateExponentialBackoffDelay(delay, delay, TimeSpan.Zero);
        }

        public IDelayAwaiter CreateExponentialBackoffDelay(TimeSpan initialDelay, TimeSpan maxDelay,
            TimeSpan randomDeviationRange)
        {
            var randomTimSpan = new RandomTimeSpan(-randomDeviationRange, randomDeviationRange);

            // Doubling from 1 s with an 8 s maximum yields base waits of 1, 2, 4, 8, 8 seconds; an
            // initial delay of zero stays zero.
            return new IncreasingDelayAwaiter(_taskRunner, _thread, initialDelay, maxDelay,
                prevDelay => new TimeSpan(prevDelay.Ticks * 2), randomTimSpan);
        }
    }

    public class IncreasingDelayAwaiter : IDelayAwaiter
    {
        public delegate TimeSpan NextDelayProvider(TimeSpan previousDelay);

        private readonly ITaskRunner _taskRunner;
        private readonly IThread _thread;

        private readonly TimeSpan _initialDelay;
        private readonly TimeSpan _maxDelay;
        private readonly NextDelayProvider _nextDelayProvider;
        private readonly IRandomTimeSpan _randomDeviationProvider;

        private readonly Locker _locker = new Locker();

        private TimeSpan _currentDelay;

        public IncreasingDelayAwaiter(ITaskRunner taskRunner, IThread thread, TimeSpan initialDelay, TimeSpan maxDelay,
            NextDelayProvider nextDelayProvider, IRandomTimeSpan randomDeviationProvider)
        {
            // A negative initial delay or one above the maximum is rejected, so the current delay
            // always starts within range.
            Guard.NotNegative(initialDelay, nameof(initialDelay));
            if (initialDelay > maxDelay)
            {
                throw new ArgumentException("initialDelay cannot be greater than maxDelay");
            }

            _taskRunner = taskRunner;
            _thread = thread;
            _initialDelay = initialDelay;
            _currentDelay = initialDelay;
            _maxDelay = maxDelay;
            _nextDelayProvider = Guard.NotNull(nextDelayProvider, nameof(nextDelayProvider));
            _randomDeviationProvider = randomDeviationProvider;
        }

        public async Task DelayAsync()
        {
            await DelayAsync(System.Threading.CancellationToken.None);
        }

        public async Task DelayAsync(System.Threading.CancellationToken cancellationToken)
        {
            using (var disposableLock = _locker.Lock())
            {
                var delay = AddRandomDeviation(_currentDelay);
                await _taskRunner.Delay(delay, cancellationToken);
                // Only the call that took the lock advances the delay. If the wait throws, the
                // using block releases the lock and the delay stays unchanged.
                if (!disposableLock.IsLocked)
                {
                    return;
                }

                UpdateDelay();
            }
        }

        public void Delay()
        {
            using (var disposableLock = _locker.Lock())
            {
                var delay = AddRandomDeviation(_currentDelay);
                _thread.Sleep(delay);
                if (!disposableLock.IsLocked)
                {
                    return;
                }

                UpdateDelay();
            }
        }

        public void Reset()
        {
            _currentDelay = _initialDelay;
        }

        /// <summary>
        /// With an 8 s maximum, a current delay of 7 s and a deviation of +2 s give 9 s, which is
        /// out of range, so 7 s minus 2 s = 5 s is used. With a current delay of 1 s, a 2 s maximum
        /// and +5 s, both sums are out of range and the result clamps to 2 s.
        /// </summary>
        private TimeSpan AddRandomDeviation(TimeSpan currentDelay)
        {
            var randomTimeSpan = _randomDeviationProvider.GetNext();
            var newTimeSpan = currentDelay + randomTimeSpan;
            // if adding the random timespan pushed the delay out of the allowed range, we move it to the negative domain
            if (newTimeSpan.IsBetween(TimeSpan.Zero, _maxDelay))
            {
                return newTimeSpan;
            }

            var subtractedTimeSpan = currentDelay - randomTimeSpan;
            if (subtractedTimeSpan.IsBetween(TimeSpan.Zero, _maxDelay))
            {
                return subtractedTimeSpan;
            }

            return newTimeSpan > _maxDelay ? _maxDelay : TimeSpan.Zero;
        }

        private void UpdateDelay()
        {
            var nextDelay = _nextDelayProvider.Invoke(_currentDelay);
            // The cap is applied to whatever the provider returns, so the delay never grows past
            // the maximum.
            _currentDelay = nextDelay > _maxDelay ? _maxDelay : nextDelay;
        }

        private sealed class Locker
        {
            private volatile int _isLocked;

            public DisposableLock Lock()
            {
                // The lock never blocks: a caller that finds it held gets IsLocked false rather
                // than waiting.
                var isLocked = System.Threading.Interlocked.CompareExchange(ref _isLocked, 1, 0) == 0;
                return new DisposableLock(this, isLocked);
            }

            public void Unlock()
            {
                System.Threading.Interlocked.Exchange(ref _isLocked, 0);
            }
        }

        private sealed class DisposableLock : IDisposable
        {
            private readonly Locker _locker;

            public DisposableLock(Locker locker, bool isLocked)
            {
                _locker = locker;
                IsLocked = isLocked;
            }

            public bool IsLocked { get; }

            public void Dispose()
            {
                // Only a lock that was actually acquired releases it, so a non-holder's Dispose
                // cannot free the holder's lock.
                if (IsLocked)
                {
                    _locker.Unlock();
                }
            }
        }
    }
}
