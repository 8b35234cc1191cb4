/*
 * Started with an interval and stopped explicitly, it raises DataCollected with performance data
 * and is disposable.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public interface ISystemPerformanceMonitor : IDisposable
    {
        event EventHandler<PerformanceDataEventArgs> DataCollected;
        void Start(TimeSpan interval);
        void Stop();
    }
}
