/*
 * Wraps a System.Timers.Timer so that subclasses choose one-shot or repeating behaviour through
 * autoReset, and callers see a plain Elapsed event with this object as sender. Start clamps the
 * requested interval into the range the underlying timer accepts before starting it.
 */
using System;
using System.Timers;
using Dalrotia.Spotlight.Common.Interface.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public abstract class SystemTimersBasedTimer : IDisposable
    {
        private readonly System.Timers.Timer _timer;
        private bool _disposed;

        protected SystemTimersBasedTimer(bool autoReset)
        {
            _timer = new System.Timers.Timer { AutoReset = autoReset };
            _timer.Elapsed += TimerOnElapsed;
        }

        public event EventHandler Elapsed;

        public bool IsRunning => _timer.Enabled;
        /// <summary>
        /// Reports the interval actually set, which after clamping may differ from the one passed
        /// to Start.
        /// </summary>
        public TimeSpan Interval => TimeSpan.FromMilliseconds(_timer.Interval);

        public void Start(TimeSpan interval)
        {
            _timer.Interval = GetInterval(interval);
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _timer?.Dispose();
            }
            _disposed = true;
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing
            // object is set, so handlers run off the caller's thread.
            Elapsed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// System.Timer internally converts number to int, so is not capable of running tasks longer then 24days
        /// </summary>
        private static double GetInterval(TimeSpan interval)
        {
            const double unsignedIntMaxValue = 2.147483647E+09;
            const double unsignedIntMaxValueMinusEpsilon = 2.147483646E+09;

            var requiredInterval = interval.TotalMilliseconds;
            // For example, 30 days is 2,592,000,000 ms, which is above the limit, so 2,147,483,646
            // ms is used; zero or negative intervals become 1 ms because the timer rejects
            // non-positive intervals.
            if (requiredInterval >= unsignedIntMaxValue)
            {
                return unsignedIntMaxValueMinusEpsilon;
            }

            return requiredInterval <= 0d ? 1d : requiredInterval;
        }
    }
}
