/*
 * Reports a smoothly rising progress percentage from a background task, raising ProgressChanged
 * once per delay interval. Progress is split into segments between consecutive step values. Within
 * a segment, an arctangent curve from atan(2) to atan(5) rises quickly at first and then flattens.
 * NextStep moves to the next segment and restarts the curve, so the caller drives the jumps while
 * the curve fills the wait. Reporting ends once a step value of 100 is reached, or on Stop or
 * Dispose. A lock shared by NextStep and the reporting loop guards the step index and accumulated
 * sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Utils.SmoothProgress
{
    [ExportEx, TransientReuse]
    public sealed class SmoothProgressProvider : IDisposable
    {
        public event EventHandler<ProgressEventArgs> ProgressChanged;

        private const double StartArgument = 2.0;
        private const double EndArgument = 5.0;
        
        private static readonly double StartValue = Math.Atan(StartArgument);
        private static readonly double EndValue = Math.Atan(EndArgument);

        private readonly double _range = EndValue - StartValue;
        private readonly int _maxProgressIterations = 60;
        private readonly TimeSpan _updateProgressDelay = TimeSpan.FromSeconds(1);
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly object _synchObject = new object();

        private List<int> _progressSteps;
        private int _currentStep;
        private double _increment;
        private double _sum;
        private int _isRunning;
        private bool _isDisposed;

        private bool IsRunning => _isRunning == 1;

        public SmoothProgressProvider()
        {
            _progressSteps = new List<int> { 0, 100 };
        }

        /// <param name="updateProgressDelay">Update progress delay interval.</param>
        /// <param name="expectedProgressTime">Expected progress time before reaching 99%.</param>
        public SmoothProgressProvider(TimeSpan updateProgressDelay, TimeSpan expectedProgressTime) : this()
        {
            _updateProgressDelay = updateProgressDelay;
            // Sets how many ticks the curve takes to reach its top; for example, a 30 s expected
            // time with a 500 ms delay gives 60 ticks, rounded by Convert.ToInt32.
            _maxProgressIterations = Convert.ToInt32(expectedProgressTime.TotalMilliseconds / updateProgressDelay.TotalMilliseconds);
        }

        /// <param name="progressSteps">Steps when progress jump to exact values, for example { 0, 94, 100 }.</param>
        /// <param name="updateProgressDelay">Update progress delay interval.</param>
        /// <param name="expectedProgressTime">Expected progress time before reaching 99%.</param>
        public SmoothProgressProvider(int[] progressSteps, TimeSpan updateProgressDelay, TimeSpan expectedProgressTime) : this(updateProgressDelay, expectedProgressTime)
        {
            SetProgressSteps(progressSteps);
        }

        public void SetProgressSteps(int[] progressSteps)
        {
            // Steps are left unchanged while the task runs, so the loop never sees the list swap
            // under it.
            if (IsRunning)
            {
                return;
            }

            if (progressSteps.Length == 0 || progressSteps.Any((item) => item < 0 || item > 100))
            {
                throw new Exception("Unsupported progress steps");
            }

            _progressSteps = progressSteps.ToList();

            // A leading 0 is added so the first segment starts from zero; for example, { 94, 100 }
            // becomes { 0, 94, 100 }.
            if (_progressSteps[0] != 0)
            {
                _progressSteps.Insert(0, 0);
            }
        }

        public void Run()
        {
            // CompareExchange makes a second Run call while running return without starting
            // another task.
            if (!SetRunning())
            {
                return;
            }

            // Spreads the argument span of 3 over the iterations; with the default 60, each tick
            // adds 0.05.
            _increment = (EndArgument - StartArgument) / _maxProgressIterations;
            var cancellationToken = _cancellationTokenSource.Token;
            Task.Run(() =>
            {
                try
                {
                    ReportProgress(cancellationToken);
                }
                finally
                {
                    // Clears the running flag however the loop ends, including on an exception.
                    SetNotRunning();
                }
            },
            cancellationToken);
        }

        public void NextStep()
        {
            if (!IsRunning)
            {
                return;
            }

            lock (_synchObject)
            {
                // Resetting the sum restarts the curve at the start of the new segment.
                _currentStep++;
                _sum = 0;
            }
        }

        public void Stop()
        {
            // Wakes the loop's wait so it exits without reporting again.
            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
        }

        private void ReportProgress(CancellationToken cancellationToken)
        {
            double progress;
            do
            {
                // The timed wait both paces the ticks and returns true as soon as cancellation is
                // signalled.
                if (_isDisposed || cancellationToken.WaitHandle.WaitOne(_updateProgressDelay))
                {
                    break;
                }

                lock (_synchObject)
                {
                    // A step value of 100 reports exactly 100, which is above the loop's 99.99
                    // threshold and ends reporting.
                    if (_progressSteps[_currentStep] == 100)
                    {
                        progress = 100;
                    }
                    else
                    {
                        // Scales the curve into the segment; with steps { 0, 94, 100 }, a curve
                        // value of 50 gives 47 in segment 0 and 94 + 50 * 6 / 100 = 97 in segment
                        // 1.
                        var range = _progressSteps[_currentStep + 1] - _progressSteps[_currentStep];
                        progress = _progressSteps[_currentStep] + GetProgress() * range / 100;
                    }
                }

                // Raised outside the lock, on the background task's thread.
                ProgressChanged?.Invoke(this, new ProgressEventArgs{ Progress = progress });
            }
            while (progress <= 99.99);
        }

        private double GetProgress()
        {
            _sum += _increment;
            // Normalises the arctangent to 0–100; with the default increment, the first tick gives
            // about 3.7, and after 60 ticks the sum reaches 3, giving about 100.
            var result = 100 * (Math.Atan(StartArgument + _sum) - StartValue) / _range;
            // The 99.98 cap keeps computed progress below the exit threshold, so the last segment
            // holds there until NextStep reaches 100 or the loop is cancelled.
            return result <= 99.98 ? result : 99.98;
        }

        private bool SetRunning()
        {
            return Interlocked.CompareExchange(ref _isRunning, 1, 0) == 0;
        }

        private void SetNotRunning()
        {
            Interlocked.CompareExchange(ref _isRunning, 0, 1);
        }
    }
}
