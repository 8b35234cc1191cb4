/*
 * Reports progress that grows linearly with time and reaches MaxValue after TimeToReachMaxValue;
 * the base class stops the timer at that value. The start time is recorded before the timer
 * starts, so every tick measures from it.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    [ExportEx(typeof(IFakeProgress))]
    [TransientReuse]
    public class FakeProgress : FakeProgressBase, IFakeProgress
    {
        private DateTime _startTime;
        private TimeSpan _timeToReachMaxValue;

        public FakeProgress(Common.Interface.Timer.IPeriodicTimer periodicTimer, IClock clock)
            : base(periodicTimer, clock)
        {
        }

        public void Start(FakeProgressOptions options)
        {
            _startTime = Clock.UtcNow;
            _timeToReachMaxValue = options.TimeToReachMaxValue;
            Start(options.MaxValue, options.UpdateInterval);
        }

        protected override void OnTimerElapsed(object sender, EventArgs e)
        {
            var elapsedTime = Clock.UtcNow - _startTime;
            // Example: MaxValue 100 with a 10 s target after 2.5 s gives 25. TimeToReachMaxValue
            // must be positive.
            Progress = Math.Min(MaxValue, (int)(MaxValue * elapsedTime.Ticks / _timeToReachMaxValue.Ticks));
        }
    }
}
