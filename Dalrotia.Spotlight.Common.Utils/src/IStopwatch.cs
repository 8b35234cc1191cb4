using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    public interface IStopwatch
    {
        void Start();
        void Restart();
        void Stop();
        void Reset();
        TimeSpan Elapsed { get; }
        bool IsRunning { get; }
    }
}
