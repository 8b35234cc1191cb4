/*
 * One-shot timer that raises Elapsed once after the interval, even when the machine sleeps in
 * between. Start records a UTC wall-clock deadline, subscribes to power-mode changes and starts
 * the main timer. On resume, the main timer is stopped and the deadline is compared with the
 * clock: a missed deadline fires at once, otherwise a correction timer covers the remaining time.
 * Any firing path calls Stop first, so the next cycle needs a new Start.
 */
using System;
using System.Timers;
using DryIocAttributes;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Service.Core.Timer
{
    [ExportEx(typeof(ISleepResistantTimer))]
    [TransientReuse]
    public class SleepResistantTimer : ISleepResistantTimer
    {
        /// <summary>
        /// AutoReset is off, so each timer fires at most once per start.
        /// </summary>
        private readonly System.Timers.Timer _timer = new System.Timers.Timer { AutoReset = false };
        private readonly System.Timers.Timer _correctionTimer = new System.Timers.Timer { AutoReset = false };

        /// <summary>
        /// Guards Start and Stop, so repeated calls do not subscribe or unsubscribe twice.
        /// </summary>
        private bool _enabled;
        private DateTime _nextExpectedElapseUtc;
        private TimeSpan _interval;

        public event EventHandler Elapsed;

        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }
            private set
            {
                // Equal values return early, leaving the running timer untouched.
                if (value == _interval)
                {
                    return;
                }

                _interval = value;
                _timer.Interval = value.TotalMilliseconds;
            }
        }

        public void Start(TimeSpan interval)
        {
            Interval = interval;
            Start();
        }

        public void Start()
        {
            if (_enabled)
            {
                return;
            }

            _enabled = true;
            // For example, a start at 10:00:00 with a five-minute interval sets the deadline to
            // 10:05:00.
            _nextExpectedElapseUtc = DateTime.UtcNow + Interval;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            _timer.Elapsed += OnTimerElapsed;
            _timer.Interval = Interval.TotalMilliseconds;
            _timer.Start();
        }

        public void Stop()
        {
            if (!_enabled)
            {
                return;
            }

            _enabled = false;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            _timer.Elapsed -= OnTimerElapsed;
            // The correction timer may still be subscribed after a resume, so it is detached here
            // too.
            _correctionTimer.Elapsed -= OnTimerElapsed;
            _timer.Stop();
            _correctionTimer.Stop();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer?.Dispose();
                _correctionTimer?.Dispose();
            }
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping before raising clears _enabled, so a handler can call Start again without
            // hitting the early return.
            Stop();
            Elapsed?.Invoke(this, EventArgs.Empty);
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode != PowerModes.Resume)
            {
                return;
            }

            // Halts the main countdown so only the checks below decide when Elapsed fires.
            _timer.Stop();
            // With a deadline of 10:05, a resume at 10:20 fires immediately, while a resume at
            // 10:02 arms the correction timer for 180000 ms.
            if (DateTime.UtcNow > _nextExpectedElapseUtc)
            {
                Stop();
                Elapsed?.Invoke(this, EventArgs.Empty);
                return;
            }

            _correctionTimer.Interval = (_nextExpectedElapseUtc - DateTime.UtcNow).TotalMilliseconds;
            // Removing first keeps one subscription when several resumes happen in a single cycle.
            _correctionTimer.Elapsed -= OnTimerElapsed;
            _correctionTimer.Elapsed += OnTimerElapsed;
            _correctionTimer.Start();
        }
    }
}
