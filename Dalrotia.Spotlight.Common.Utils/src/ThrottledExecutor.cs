/*
 * Limits how often an action runs. Throttle pairs the action with a one-shot timer and returns a
 * delegate that takes the interval on each call. A call runs the action at once on the caller's
 * thread when the interval has passed since the last run; otherwise it starts the timer so that a
 * run follows from its Elapsed event. Both paths stamp the last-run time from GetTickCount64 under
 * _lockObj and invoke the action outside the lock.
 */
using System;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils
{
    public class ThrottledExecutor : IDisposable
    {
        // this should be used for all actions which need to be throttled in Spotlight

        private readonly object _lockObj = new object();
        private readonly Action _action;
        private readonly IOneShotTimer _timer;
        /// <summary>
        /// Milliseconds since system start at the last run; 0 marks that the action has never run,
        /// which lets the first call through.
        /// </summary>
        private ulong _timeOfLastExecution = 0;
        private bool _disposed;

        [DllImport("kernel32.dll")]
        static extern ulong GetTickCount64();

        private ThrottledExecutor(Action action, IOneShotTimer timer)
        {
            _action = action;
            _timer = timer;
            _timer.Elapsed += TimerElapsed;
        }

        public static Action<TimeSpan> Throttle(Action action)
        {
            var exec = new ThrottledExecutor(action, new OneShotTimer());
            return interval => exec.Execute(interval);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _timer.Elapsed -= TimerElapsed;
                    _timer.Dispose();
                }

                _disposed = true;
            }
        }

        private void TimerElapsed(object sender, EventArgs e)
        {
            lock (_lockObj)
            {
                _timeOfLastExecution = GetTickCount64();
            }
            _action();
        }

        /// <summary>
        ///     Executes the stored action, but max once in each
        ///     <paramref name="throttleInterval" />.
        /// </summary>
        /// <param name="throttleInterval">The throttle interval.</param>
        private void Execute(TimeSpan throttleInterval)
        {
            var invoke = false;
            lock (_lockObj)
            {
                // Example with a 1000 ms interval and a last run at tick 10000: a call at 10400
                // sees 400 < 1000 and starts the timer, while a call at 11000 sees 1000 >= 1000
                // and runs now.
                if (_timeOfLastExecution == 0 ||
                    GetTickCount64() - _timeOfLastExecution >= throttleInterval.TotalMilliseconds)
                {
                    _timeOfLastExecution = GetTickCount64();
                    invoke = true;
                }
                else
                {
                    // restart timer so that action will be fired after throttling
                    _timer.Start(throttleInterval);
                }
            }
            if (invoke)
            {
                _action();
            }
        }
    }
}
