/*
 * Simulates progress on a 0 to 100 scale, split into equal steps and advanced on each timer tick.
 * Within a step, progress follows a scaled arctangent curve but never passes the value given to
 * UpdateRealProgress. Once a step is finalized, or real progress reaches the step's end, the
 * remaining gap closes within the step time constant. Callers move on with StartNextStep, can
 * fast-forward through steps at a fixed linear rate, and Complete jumps to 100.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Progress
{
    [ExportEx(typeof(IMultiStepFakeProgress))]
    [TransientReuse]
    public class MultiStepFakeProgress : FakeProgressBase, IMultiStepFakeProgress
    {
        private const double TotalMaxValue = 100;
        /// <summary>
        /// 2/π·atan(1.9626) ≈ 0.70 and 2/π·atan(63.65) ≈ 0.99, so these two arguments mark 70% and
        /// 99% of a step's share.
        /// </summary>
        private const double SeventyPercentValue = 1.9626;
        private const double NinetyNinePercentValue = 63.65;
        private int _stepsCount;
        private int _currentStepIndex;
        private double _progressPerStep;
        private double _progressFunctionArgument;
        private double _realProgress;
        private DateTime _currentStepStarted;
        private TimeSpan _stepTimeConstant;
        private TimeSpan _fastForwardStepTime;

        public bool IsFastForwardAll { get; private set; }
        public bool IsFinalizingStep { get; private set; }

        public MultiStepFakeProgress(Common.Interface.Timer.IPeriodicTimer timer, IClock clock)
            : base(timer, clock)
        {
        }

        /// <summary>
        /// Example: 4 steps give 25 per step, so step 0 counts as completed at 24.75.
        /// </summary>
        public bool IsCurrentStepCompleted => Progress >= _progressPerStep * (_currentStepIndex + 0.99);
        public bool IsCompleted => Progress >= TotalMaxValue;
        private double CurrentStepMaxProgress => (_currentStepIndex + 1) * _progressPerStep;
        private TimeSpan TimeSinceStepStarted => Clock.UtcNow - _currentStepStarted;

        public void Start(MultiStepFakeProgressOptions options)
        {
            _stepsCount = options.StepsCount;
            // A step count of zero or less is treated as a single step worth 100.
            _progressPerStep = TotalMaxValue / (_stepsCount > 0 ? _stepsCount : 1);
            _stepTimeConstant = options.StepTimeConstant;
            _fastForwardStepTime = options.FastForwardStepTime;

            // Reset runs first to clear the step state; the base Start then sets the maximum to
            // 100 and starts the timer.
            Reset();

            Start(TotalMaxValue, options.UpdateInterval);
        }

        public void StartNextStep()
        {
            // Calls made on the last step are ignored, so the index never exceeds StepsCount - 1.
            if (_currentStepIndex >= _stepsCount - 1)
            {
                return;
            }

            _currentStepIndex++;

            // During fast-forward the argument keeps its high value, so the curve stays nearly
            // flat.
            if (!IsFastForwardAll)
            {
                _progressFunctionArgument = 0;
            }

            _currentStepStarted = Clock.UtcNow;
            IsFinalizingStep = false;
        }

        public void Complete()
        {
            Progress = TotalMaxValue;
        }

        public void Reset()
        {
            _currentStepIndex = 0;
            _currentStepStarted = Clock.UtcNow;
            Progress = 0;
            _realProgress = 0;
            _progressFunctionArgument = 0;
            IsFinalizingStep = false;
            IsFastForwardAll = false;
        }

        public void FinalizeStep()
        {
            IsFinalizingStep = true;
            MinimizeProgressFunctionSpeed();
        }

        public void FastForwardAllSteps()
        {
            IsFastForwardAll = true;
            MinimizeProgressFunctionSpeed();
        }

        public void UpdateRealProgress(double progress)
        {
            _realProgress = progress;
        }

        /// <summary>
        /// Branches are checked in order: fast-forward, then gap closing, then the arctangent
        /// curve. The curve is capped by Max(Progress, real progress), so it neither passes real
        /// progress nor moves backwards; with real progress at 0 it does not move.
        /// </summary>
        protected override void OnTimerElapsed(object sender, EventArgs e)
        {
            var progressPerUpdateForFastForwardSteps = _progressPerStep * UpdateInterval.TotalMilliseconds / _fastForwardStepTime.TotalMilliseconds;
            // Scaled so the argument reaches 1.9626, about 70% of the step, after one
            // StepTimeConstant of ticks.
            var deltaX = SeventyPercentValue * UpdateInterval.TotalMilliseconds / _stepTimeConstant.TotalMilliseconds;
            var oldProgressFunctionArgument = _progressFunctionArgument;
            _progressFunctionArgument += deltaX;

            if (IsFastForwardAll && Progress <= CurrentStepMaxProgress)
            {
                // fast forward all steps mode, update progress normally step by step
                Progress += progressPerUpdateForFastForwardSteps;
                return;
            }

            // Example: a gap of 10 with 100 ms ticks and 500 ms left of the time constant adds 2.
            // After the time constant has passed, progress advances linearly at the fast-forward
            // rate.
            if ((IsFinalizingStep || _realProgress >= CurrentStepMaxProgress) && Progress <= CurrentStepMaxProgress)
            {
                // implement finalizing of a step exponentially with time constant
                var timeSinceStepStarted = TimeSinceStepStarted;
                if (timeSinceStepStarted < _stepTimeConstant)
                {
                    Progress += (CurrentStepMaxProgress - Progress) * Math.Min(1, UpdateInterval.TotalMilliseconds / _stepTimeConstant.Subtract(timeSinceStepStarted).TotalMilliseconds);
                    return;
                }

                Progress += progressPerUpdateForFastForwardSteps;
                return;
            }

            // slowing down progress function near 70% and nearing 100%, never past real progress
            Progress = Math.Min(Progress + Math.Abs(_progressPerStep * (Math.Atan(_progressFunctionArgument) - Math.Atan(oldProgressFunctionArgument)) * 2 / Math.PI), Math.Max(Progress, _realProgress));
        }

        private void MinimizeProgressFunctionSpeed()
        {
            // The arctangent is nearly flat at this argument, so later curve increments become
            // tiny.
            _progressFunctionArgument = NinetyNinePercentValue;
        }
    }
}
