/*
 * Base for timer-driven progress: each periodic tick calls the subclass's OnTimerElapsed, which
 * sets Progress, and the setter publishes each change through Changed. Start resets progress, sets
 * the maximum and starts the timer. Reaching the maximum or calling Stop stops the timer. Dispose
 * only detaches the tick handler from the timer.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    public abstract class FakeProgressBase : IDisposable
    {
        /// <summary>
        /// Changes smaller than this are dropped without raising Changed.
        /// </summary>
        private const double Tolerance = 1e-9;
        private readonly IPeriodicTimer _timer;
        private double _currentProgress;

        protected abstract void OnTimerElapsed(object sender, EventArgs e);
        public event EventHandler<double> Changed;

        protected FakeProgressBase(IPeriodicTimer timer, IClock clock)
        {
            Clock = clock;
            _timer = timer;
            _timer.Elapsed += OnTimerElapsed;
        }

        public double Progress
        {
            get => _currentProgress;
            protected set
            {
                if (Math.Abs(_currentProgress - value) < Tolerance)
                {
                    return;
                }

                // Reaching or passing the maximum clamps to it and stops the timer. Example: with
                // MaxValue 100, a value of 103 stores 100 and raises Changed once with 100; later
                // sets to 100 are then ignored.
                if (value >= MaxValue)
                {
                    _currentProgress = MaxValue;
                    _timer.Stop();
                }
                else
                {
                    _currentProgress = value;
                }

                Changed?.Invoke(this, _currentProgress);
            }
        }

        protected IClock Clock { get; }
        protected double MaxValue { get; set; }
        protected TimeSpan UpdateInterval { get; private set; }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Start(double progressMaxValue, TimeSpan updateInterval)
        {
            // Written to the field, not the property, so a restart raises no Changed event.
            _currentProgress = 0;
            UpdateInterval = updateInterval;
            MaxValue = progressMaxValue;
            _timer.Start(UpdateInterval);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _timer != null)
            {
                _timer.Elapsed -= OnTimerElapsed;
            }
        }
    }
}
