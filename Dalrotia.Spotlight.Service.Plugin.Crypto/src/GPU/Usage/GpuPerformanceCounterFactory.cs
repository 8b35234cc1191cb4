/*
 * Creates wrappers for counters in the Windows "GPU Engine" performance category and lists that
 * category's instance names. Failures are logged as warnings instead of thrown: listing returns an
 * empty array and creation returns null. GpuMonitor depends on this by leaving null counters out.
 */
using System;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.GPU.Usage
{
    [ExportEx(typeof(IGpuPerformanceCounterFactory))]
    public class GpuPerformanceCounterFactory : IGpuPerformanceCounterFactory
    {
        const string CategoryName = "GPU Engine";
        private readonly ILogger _logger = LoggerFactory.GetLogger<GpuPerformanceCounterFactory>();

        public string[] GetInstanceNames()
        {
            try
            {
                // A new category object is built on each call, so the list reflects instances that
                // appeared or vanished since the last call.
                return new PerformanceCounterCategory(CategoryName).GetInstanceNames();
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Error getting instance names for {CategoryName}", CategoryName);
                return new string[] { };
            }
        }

        public IGpuPerformanceCounter CreateCounter(string instanceName, string counterName)
        {
            try
            {
                return new GpuPerformanceCounter(new PerformanceCounter(CategoryName, counterName, instanceName));
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Error creating counter {CounterName} for instance {InstanceName}", counterName, instanceName);
                return null;
            }
        }
    }
}
