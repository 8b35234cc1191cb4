/*
 * Samples CPU and physical-disk performance counters on each tick of a periodic timer and
 * publishes the values through DataCollected. The constructor first checks the Processor and
 * PhysicalDisk categories and attempts a repair when either is missing. It then creates a CPU
 * counter, with a fallback category, and one "% Idle Time" counter per PhysicalDisk instance. Most
 * failures are logged and leave a counter null or absent instead of throwing. Start primes the
 * counters before starting the timer, and Dispose releases the counters and the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    public class SystemPerformanceMonitor : ISystemPerformanceMonitor
    {
        /// <summary>
        /// Keyed by PhysicalDisk instance name, including "_Total" when present, and holds only
        /// counters that were created successfully.
        /// </summary>
        private readonly Dictionary<string, PerformanceCounter> _diskPerformanceCounters
            = new Dictionary<string, PerformanceCounter>();
        private readonly PerformanceCounter _cpuPerformanceCounter;
        private readonly IPeriodicTimer _monitoringTimer;
        private readonly IRegistry _registry;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemPerformanceMonitor>(Component.SpotlightService);

        private bool _disposed;

        public event EventHandler<PerformanceDataEventArgs> DataCollected;

        public SystemPerformanceMonitor(IPeriodicTimer monitoringTimer, IRegistry registry)
        {
            _registry = registry;
            _monitoringTimer = monitoringTimer;
            // This handler is never removed, and the timer is disposed along with this object.
            _monitoringTimer.Elapsed += (o, e) => GetComputerUsage();

            // Runs before any counter is created, so a repair attempt comes before the lookups
            // below.
            ValidatePerformanceCounters(new List<string> { "Processor", "PhysicalDisk" });

            _logger.Verbose("Creating Processor performance counter");
            // The "Processor Information" category is tried only when the first call returns null.
            // If both fail the field stays null, and samples then carry a null TotalCpuUsage.
            _cpuPerformanceCounter
                = CreatePerformanceCounter("Processor", "% Processor Time", "_Total")
                  ?? CreatePerformanceCounter("Processor Information", "% Processor Time", "_Total");

            _logger.Verbose("Creating PhysicalDisk performance counters...");
            if (PerformanceCounterCategoryExists("PhysicalDisk"))
            {
                var performanceCounterCategory = new PerformanceCounterCategory("PhysicalDisk");
                // An exception here is not caught locally and leaves the constructor, where
                // SystemPerformanceMonitorFactory catches it and returns the null monitor.
                var performanceCounterCategories = performanceCounterCategory.GetInstanceNames();

                foreach (var diskPerformanceCategory in performanceCounterCategories)
                {
                    _logger.Verbose("Creating PhysicalDisk performance counter for instance {DiskPerformanceCategory}", diskPerformanceCategory);

                    try
                    {
                        PerformanceCounter diskPerformanceCounter =
                            CreatePerformanceCounter("PhysicalDisk", "% Idle Time", diskPerformanceCategory);

                        if (diskPerformanceCounter != null)
                        {
                            // A repeated instance name would make Add throw, which the catch below
                            // logs before the loop continues with the next instance.
                            _diskPerformanceCounters.Add(diskPerformanceCategory, diskPerformanceCounter);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Cannot create PhysicalDisk performance counter for instance {DiskPerformanceCategory}", diskPerformanceCategory);
                    }
                }
            }
            else
            {
                _logger.Warning("PhysicalDisk performance counters do not exist");
            }
        }

        public void Start(TimeSpan interval)
        {
            try
            {
                //The first call to NextValue would return 0. So try dummy reading now. Reference: https://stackoverflow.com/a/1029790
                _cpuPerformanceCounter?.NextValue();
                foreach (var performanceCounter in _diskPerformanceCounters)
                {
                    performanceCounter.Value?.NextValue();
                }
            }
            catch (Exception e)
            {
                // A failed priming read is only logged, and the timer is still started.
                _logger.Warning(e, "Cannot get initial performance counter values");
            }

            _monitoringTimer.Start(interval);
        }

        public void Stop()
        {
            _monitoringTimer.Stop();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes a second Dispose a no-op.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _cpuPerformanceCounter?.Dispose();
                // The injected timer is disposed here, so callers must not reuse it afterwards.
                _monitoringTimer.Dispose();

                foreach (var diskCounter in _diskPerformanceCounters)
                {
                    diskCounter.Value.Dispose();
                }
            }

            _disposed = true;
        }

        private void GetComputerUsage()
        {
            try
            {
                // Disk values are read before the CPU value. An exception from any counter drops
                // the whole sample, so no event is raised for that tick.
                var detailedDiskIdleTime = _diskPerformanceCounters.ToDictionary(o => o.Key, o => o.Value.NextValue());

                // TotalCpuUsage is read while the event arguments are built, and
                // DetailedDiskIdleTime leaves out the "_Total" aggregate, so keys A, B and _Total
                // report only A and B.
                DataCollected?.Invoke(
                    this,
                    new PerformanceDataEventArgs
                        {
                            TotalCpuUsage = _cpuPerformanceCounter?.NextValue(),
                            DetailedDiskIdleTime = detailedDiskIdleTime.Where(o => o.Key != "_Total")
                                .ToDictionary(k => k.Key, v => v.Value)
                        });
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Cannot get current performance counter values");
            }
        }

        private PerformanceCounter CreatePerformanceCounter(string categoryName, string counterName, string instanceName)
        {
            try
            {
                // CounterExists throws when the category itself is missing, and the catch below
                // turns that into a null result.
                if (!PerformanceCounterCategory.CounterExists(counterName, categoryName))
                {
                    _logger.Warning("Performance counter '{CategoryName}, {CounterName}, {InstanceName}' can not be created because it does not exist on the os.", categoryName, counterName, instanceName);
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Performance counter '{CategoryName}, {CounterName}, {InstanceName}' cannot be accessed", categoryName, counterName, instanceName);
                return null;
            }

            try
            {
                // Every failure path returns null. InvalidOperationException is logged as a
                // warning and any other exception as an error.
                return new PerformanceCounter(categoryName, counterName, instanceName);
            }
            catch (InvalidOperationException e)
            {
                _logger.Warning(e, "Performance counter '{CategoryName}, {CounterName}, {InstanceName}' can not be created.", categoryName, counterName, instanceName);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Performance counter '{CategoryName}, {CounterName}, {InstanceName}' can not be created.", categoryName, counterName, instanceName);
            }

            return null;
        }

        private bool PerformanceCounterCategoryExists(string categoryName)
        {
            try
            {
                // A failing existence check is treated as an absent category.
                return PerformanceCounterCategory.Exists(categoryName);
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Cannot check existence of performance counter {CategoryName}", categoryName);
                return false;
            }
        }

        private void ValidatePerformanceCounters(IReadOnlyCollection<string> categoryNames)
        {
            try
            {
                // For example, two of two categories present returns at once, while one of two
                // starts the repair.
                var nOfExistentCounters = categoryNames.Count(PerformanceCounterCategoryExists);
                if (categoryNames.Count == nOfExistentCounters)
                {
                    return;
                }

                _logger.Warning("Not all performance counters exists, rebuilding them...");

                var performanceCounterRegistryNames =
                    new[]
                        {
                            "PerfDisk",
                            "PerfProc"
                        };
                foreach (var performanceCounterRegistryName in performanceCounterRegistryNames)
                {
                    // The setting is written as 0 only where the value already exists under that
                    // service's Performance key.
                    var entry =
                        _registry.ContainsValue(
                            $"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\{performanceCounterRegistryName}\\Performance",
                            "Disable Performance Counters",
                            false);

                    if (entry)
                    {
                        _registry.SetIntegerValue(
                            $"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\{performanceCounterRegistryName}\\Performance",
                            "Disable Performance Counters",
                            0,
                            false);
                    }
                }

                // lodctr /R rebuilds the performance counter settings from the system's backup
                // store.
                ProcessLauncher.StartProcess("C:\\Windows\\system32\\cmd.exe", "/c lodctr /R", false, false);
            }
            catch (Exception e)
            {
                // Any failure during the check or the repair is logged, and construction
                // continues.
                _logger.Error(e, "Cannot validate performance counters");
            }
        }
    }
}
