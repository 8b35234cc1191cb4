/*
 * Samples GPU engine utilization on a timer and reports it through UsageChanged. Start stores the
 * filters, creates and primes one counter per engine instance, and starts the timer. Each tick
 * brings the counter set in line with the current instances, reads every counter, maps each
 * instance to a process through the instance-information service, and sums the readings overall
 * and per filter Id. Stop halts the timer and releases the counters. The counter dictionary, the
 * filters and the monitoring flag are shared with timer ticks and guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU
{
    [ExportEx(typeof(IGpuMonitor))]
    public class GpuMonitor : IGpuMonitor
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<GpuMonitor>();

        private readonly IPeriodicTimer _timer;
        private readonly IGpuPerformanceCounterFactory _performanceCounters;
        private readonly IGpuInstanceInformation _gpuInstanceInformation;
        /// <summary>
        /// Counters keyed by performance-counter instance name; they are read and changed only
        /// while _syncObject is held.
        /// </summary>
        private readonly Dictionary<string, IGpuPerformanceCounter> _gpuCounters = new Dictionary<string, IGpuPerformanceCounter>();
        private readonly object _syncObject = new object();
        private bool _monitoring;
        private List<IGpuMonitorFilter> _filters;
        public event EventHandler<UsageEventArgs> UsageChanged;

        public GpuMonitor(IPeriodicTimer timer, IGpuPerformanceCounterFactory performanceCounters, IGpuInstanceInformation gpuInstanceInformation)
        {
            _timer = timer;
            _performanceCounters = performanceCounters;
            _gpuInstanceInformation = gpuInstanceInformation;

            // Timer callbacks run Refresh, which does its counter work under the lock, so Stop
            // waits for a running tick.
            _timer.Elapsed += (sender, args) => Refresh();
        }

        /// <summary>
        /// When already running, returns false and keeps the earlier filters. The flag is set after
        /// the timer starts, but a tick fired in between waits on the lock and then sees the flag
        /// as true.
        /// </summary>
        public bool Start(TimeSpan interval, List<IGpuMonitorFilter> filters)
        {
            lock (_syncObject)
            {
                if (_monitoring)
                {
                    _logger.Verbose("Monitor is already started");
                    return false;
                }
                _filters = filters;

                CollectData(true);
                _timer.Start(interval);

                _monitoring = true;

                return true;
            }
        }

        public bool Stop()
        {
            lock (_syncObject)
            {
                if (!_monitoring)
                    return false;

                _timer.Stop();

                // Releasing and clearing here means the next Start builds every counter afresh.
                _gpuCounters.ForEach(c => c.Value.Release());
                _gpuCounters.Clear();

                _monitoring = false;
                return true;
            }
        }

        public bool Monitoring
        {
            get
            {
                lock (_syncObject)
                {
                    return _monitoring;
                }
            }
        }

        /// <summary>
        /// Rebuilds the set against the current instance names. Counters for instances still
        /// present move into newCounters, new instances get a counter, and whatever is left in
        /// _gpuCounters belongs to instances that have vanished. A null from CreateCounter leaves
        /// that instance out, so it is tried again on the next update. Any exception is logged and
        /// reported as false.
        /// </summary>
        private bool UpdateCounters()
        {
            try
            {
                var newCounters = new Dictionary<string, IGpuPerformanceCounter>();

                foreach (var instanceName in _performanceCounters.GetInstanceNames())
                {
                    if (_gpuCounters.ContainsKey(instanceName))
                    {
                        newCounters.Add(instanceName, _gpuCounters[instanceName]);
                        _gpuCounters.Remove(instanceName);
                    }
                    else
                    {
                        var newCounter = _performanceCounters.CreateCounter(instanceName, "Utilization Percentage");
                        if (newCounter != null)
                            newCounters.Add(instanceName, newCounter);
                    }
                }

                // Destroy unused counters which are leftover here
                _gpuCounters.ForEach(c => c.Value.Release());
                _gpuCounters.Clear();

                _gpuCounters.Add(newCounters);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error updating counters");
                return false;
            }
        }

        /// <summary>
        /// With warmupCounters true, each counter is read once and the value dropped, so the first
        /// tick's reading follows an earlier sample. A failed update skips the warmup.
        /// </summary>
        private void CollectData(bool warmupCounters)
        {
            if (!UpdateCounters())
            {
                _logger.Debug("Updating counters failed");
                return;
            }

            if (warmupCounters)
            {
                _gpuCounters.ForEach(c => c.Value.GetValue()); // warmup counters
                return;
            }
        }

        private void ComputeData()
        {
            try
            {
                var totalGpuUsage = 0.0;
                var appIdToGpuUsage = new Dictionary<int, double>();

                // Iterates over a copy of the dictionary, not the field itself.
                foreach (var counter in new Dictionary<string, IGpuPerformanceCounter>(_gpuCounters))
                {
                    var displayValue = counter.Value.GetValue();
                    // The success flag is ignored. When the instance name yields no pid,
                    // gpuInstanceData stays at its default, so filters see pid 0 and a null file
                    // name.
                    _gpuInstanceInformation.GetInformation(counter.Key).TryGetValue(out GpuInstanceInformationData gpuInstanceData);

                    // Each filter that accepts the reading adds it under its Id. For example, two
                    // engine instances of one process reading 10 and 5, both accepted by filter 3,
                    // give 15 for Id 3.
                    foreach (var filter in _filters.Where(filter => filter.Process(gpuInstanceData.Pid, gpuInstanceData.FileName, displayValue)))
                    {
                        if (!appIdToGpuUsage.ContainsKey(filter.Id))
                            appIdToGpuUsage[filter.Id] = 0;
                        appIdToGpuUsage[filter.Id] += displayValue;
                    }

                    // Every reading counts toward the total whether or not a filter matched, and
                    // no cap is applied, so several busy engines can sum past 100.
                    totalGpuUsage += displayValue;
                }

                UsageChanged?.Invoke(this, new UsageEventArgs(totalGpuUsage, appIdToGpuUsage));
            }
            catch (Exception ex)
            {
                // A failure anywhere skips raising the event for this tick.
                _logger.Error(ex, "Error computing data");
            }
        }

        private void Refresh()
        {
            lock (_syncObject)
            {
                // A tick that arrives after Stop, or when there are no subscribers, does no
                // counter work.
                if (UsageChanged == null || !_monitoring)
                {
                    _logger.Verbose("No listeners for UsageChanged");
                    return;
                }

                CollectData(false);
                ComputeData();
            }
        }
    }

    /// <summary>
    /// Event payload: RawUsage is the summed reading of all instances, and FilteredUsage maps each
    /// filter Id to its summed share.
    /// </summary>
    public class UsageEventArgs : EventArgs
    {
        public double RawUsage { get; }
        public Dictionary<int, double> FilteredUsage { get; }

        public UsageEventArgs(double rawUsage, Dictionary<int, double> filteredUsage)
        {
            RawUsage = rawUsage;
            FilteredUsage = filteredUsage;
        }

        /// <summary>
        /// Produces "RawUsage:12.5 [Id:3, Usage:10]" for a total of 12.5 with one entry; numbers
        /// are formatted with the current culture.
        /// </summary>
        public override string ToString()
        {
            var ret = new System.Text.StringBuilder();
            ret.Append($"RawUsage:{RawUsage}");
            foreach (var entry in FilteredUsage)
            {
                ret.Append($" [Id:{entry.Key}, Usage:{entry.Value}]");
            }

            return ret.ToString();
        }
    }
}
