/*
 * No-op monitor whose Start, Stop and Dispose do nothing and whose DataCollected never fires,
 * returned by the factory when the real monitor cannot be built.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public sealed class NullSystemPerformanceMonitor : ISystemPerformanceMonitor
    {
        public event EventHandler<PerformanceDataEventArgs> DataCollected;

        public void Start(TimeSpan interval)
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
