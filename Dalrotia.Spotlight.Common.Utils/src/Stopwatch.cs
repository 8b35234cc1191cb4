/*
 * Forwards every call and property to a single private System.Diagnostics.Stopwatch, created
 * stopped in the constructor, and is exported as IStopwatch through DryIoc attributes so callers
 * can be given a substitute timer.
 */
using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    [ExportEx(typeof(IStopwatch))]
    class Stopwatch : IStopwatch
    {
        private readonly System.Diagnostics.Stopwatch _stopwatch;

        public Stopwatch()
        {
            _stopwatch = new System.Diagnostics.Stopwatch();
        }

        public void Start()
        {
            _stopwatch.Start();
        }

        public void Restart()
        {
            _stopwatch.Restart();
        }

        public void Stop()
        {
            _stopwatch.Stop();
        }

        public void Reset()
        {
            _stopwatch.Reset();
        }

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public bool IsRunning => _stopwatch.IsRunning;
    }
}
