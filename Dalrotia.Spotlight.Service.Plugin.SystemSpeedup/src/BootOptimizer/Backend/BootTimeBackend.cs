/*
 * Measures how long the machine took to boot and publishes the result. Run records the service
 * process start time in BootTimeHelper and stores it in the registry when the event log reports a
 * newer system start, then waits for idle. Once idle, the callback computes the boot time, reads
 * and clears the Optimized registry flag, caches the time and reason for the getters and raises
 * BootTimeReady. Until that callback has run, the getters return zero and the enum's default
 * reason.
 */
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using DryIocAttributes;
using Microsoft.Win32;
using Serilog;
using static System.Convert;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public delegate void BootTimeReadyEventHandler(object sender, BootTimeReadyEventArgs e);

    [ExportEx(typeof(IBootTimeBackend))]
    public class BootTimeBackend : IBootTimeBackend
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<BootTimeBackend>();

        private readonly IRegistry _registry;

        /// <summary>
        /// Written only by the idle callback.
        /// </summary>
        private uint _bootTime;
        private BootTimeReason _bootTimeReason;

        public BootTimeBackend(IRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// Triggered when we can compute the boot time
        /// </summary>
        public event BootTimeReadyEventHandler BootTimeReady;

        /// <summary>
        /// Triggers the backend to run
        /// </summary>
        public void Run()
        {
            var start = GetOptimizerHostServiceStartTime();
            BootTimeHelper.ServiceStartTime = start;
            UpdateServiceAutoStartTime(start);
            OnSystemReady();
        }

        /// <summary>
        /// Returns the boot time in seconds
        /// </summary>
        public uint GetBootTimeInSec()
        {
            return _bootTime;
        }

        /// <summary>
        /// Returns the reason of the boot time
        /// </summary>
        public BootTimeReason GetBootTimeReason()
        {
            return _bootTimeReason;
        }

        /// <summary>
        /// Returns true if the windows boot process has been ready until now
        /// </summary>
        public bool GetSystemReady()
        { 
            // Compares the stored start time with BootTimeHelper.ServiceStartTime cut to whole
            // seconds. Once Run has stored the start, the stored text carries whole seconds, so it
            // equals the cut value and this returns false. The idle callback then adds one second,
            // after which the two differ and this returns true. For example, a start of
            // 08:00:05.700 is stored as 08:00:05 and matches until the callback moves it to
            // 08:00:06. If Run left an older value in place, it differs at once.
            var serviceAutoStarted = _registry.GetStringValue(BootOptimizerDefinitions.RegKey, "ServiceAutoStarted", string.Empty, false);
            var dt = string.IsNullOrEmpty(serviceAutoStarted) ? DateTime.MinValue : ToDateTime(serviceAutoStarted);
            return dt != new DateTime(BootTimeHelper.ServiceStartTime.Ticks - BootTimeHelper.ServiceStartTime.Ticks % TimeSpan.TicksPerSecond);
        }

        private void OnSystemReady()
        {
            BootTimeHelper.ExecuteOnIdle(elapsedSeconds =>
            {
                try
                {
                    _logger.Information("Waited for idle {ElapsedSeconds} sec.", elapsedSeconds);

                    var bootTime = BootTimeHelper.CalcBootTime(elapsedSeconds);
                    _logger.Information("Boot time = {BootTime}", bootTime);

                    // This one-second shift is what makes GetSystemReady start returning true.
                    BootTimeHelper.ServiceStartTime += TimeSpan.FromSeconds(1);

                    // The flag is read once and then deleted, so only the first run that sees it
                    // reports Optimized.
                    var optimized = _registry.ReadInteger(BootOptimizerDefinitions.RegKey, "Optimized", 0) == 1;
                    if (optimized)
                    {
                        _registry.DeleteValue(BootOptimizerDefinitions.RegKey, "Optimized", false);
                    }

                    _bootTime = bootTime;
                    _bootTimeReason = DiscoverBootTimeReason(optimized);

                    // Handler exceptions are caught here so they are logged apart from measurement
                    // failures; the outer catch keeps any error from leaving the idle callback.
                    try
                    {
                        BootTimeReady?.Invoke(this, new BootTimeReadyEventArgs { Notify = true, Optimized = optimized });
                    }
                    catch (Exception exc)
                    {
                        _logger.Error(exc, "Error invoking BootTimeReady: {Message}", exc.Message);
                    }
                }
                catch (Exception exc)
                {
                    _logger.Error(exc, "Error executing on idle: {Message}", exc.Message);
                }
            }, 300);
        }

        BootTimeReason DiscoverBootTimeReason(bool positiveOptimization)
        {
            if (positiveOptimization)
            {
                return BootTimeReason.Optimized;
            }

            return BootTimeReason.Normal;
        }

        private void UpdateServiceAutoStartTime(DateTime dt)
        {
            var serviceAutoStarted = (string)_registry.GetValue(BootOptimizerDefinitions.RegKey, "ServiceAutoStarted", string.Empty, false);
            var prevDt = string.IsNullOrEmpty(serviceAutoStarted) ? DateTime.MinValue : ToDateTime(serviceAutoStarted);
            // Overwrites the stored time only when the event log reports a system start later than
            // that time. A second run in the same boot, whose stored time already lies after that
            // start, therefore keeps the first value; an empty value counts as DateTime.MinValue
            // and gives way to any later start.
            if (BootTimeEventLogReader.ReadBootEvents().SystemStarted > prevDt)
            {
                serviceAutoStarted = dt.ToString();
                _registry.SetValue(BootOptimizerDefinitions.RegKey, "ServiceAutoStarted", serviceAutoStarted, RegistryValueKind.String, false);
            }
        }

        /// <summary>
        /// Uses the start time of the first process whose name matches the service file name
        /// without its extension. If no such process is running, it logs an error and falls back to
        /// the current time, which skews the measured boot time.
        /// </summary>
        private DateTime GetOptimizerHostServiceStartTime()
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ProductDefinitions.ServiceFileName));
            if (processes.Any())
            {
                _logger.Verbose("Optimizer Host service is found - start time: {StartTime}", processes.First().StartTime);
                return processes.First().StartTime;
            }

            _logger.Error("Optimizer Host service is not found - boot time might be inaccurate");
            return DateTime.Now;
        }
    }

    public class BootTimeReadyEventArgs : EventArgs
    {
        /// <summary>
        /// True if the event arrives after the service restart while a positive optimization (i.e. optimized) resulted in the previous session
        /// </summary>
        public bool Optimized { get; set; }

        /// <summary>
        /// True if a detailed information should be presented to the user, false otherwise
        /// </summary>
        public bool Notify { get; set; }
    }
}
