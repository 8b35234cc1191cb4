/*
 * Contract for starting, stopping and observing a GPU usage monitor, plus a filter whose Process
 * result decides whether a reading counts toward that filter's Id.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    public interface IGpuMonitor
    {
        event EventHandler<UsageEventArgs> UsageChanged;
        bool Start(TimeSpan interval, List<IGpuMonitorFilter> filters);
        bool Stop();
        bool Monitoring { get; }
    }

    public interface IGpuMonitorFilter
    {
        int Id { get; }
        bool Process(int pid, string fileName, double gpuUsage);
    }
}
