/*
 * Watches CPU load and disk idle time through a periodic system performance monitor. It raises
 * Idle when a sample shows the machine is quiet, or unconditionally once a maximum wait has passed
 * since Start. Start and Stop, serialized by one lock, attach and detach the DataCollected
 * handler. The monitor and its thresholds are created on the first Start only. Each sample is
 * judged in a fixed order: wait timeout, then CPU, then disks.
 */
using System;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Utils;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISystemIdleDetector))]
    public sealed class SystemIdleDetector : ISystemIdleDetector
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemIdleDetector>();

        private readonly IFactory<IPeriodicTimer, ISystemPerformanceMonitor> _performanceMonitorFactory;
        private readonly IPeriodicTimer _timer;
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;

        /// <summary>
        /// Guards the started flag, the start timestamp and the handler subscription; the
        /// DataCollected handler reads the settings without taking it.
        /// </summary>
        private readonly object _performanceMonitorLock = new object();

        private float _maximumCpuUsage;
        private float _minimumDiskIdleTime;
        private TimeSpan _performanceMonitoringInterval;
        private TimeSpan _maxIdleWaitTime;

        /// <summary>
        /// Reset on every Start, so the maximum wait counts from the most recent start, not the
        /// first.
        /// </summary>
        private DateTime _performanceMonitorStartedTimestamp;
        private bool _performanceMonitorStarted;
        private ISystemPerformanceMonitor _performanceMonitor;

        public SystemIdleDetector(IFactory<IPeriodicTimer, ISystemPerformanceMonitor> performanceMonitorFactory, IPeriodicTimer timer, IGlobalSettings settings, IClock clock)
        {
            _performanceMonitorFactory = performanceMonitorFactory;
            _timer = timer;
            _settings = settings;
            _clock = clock;
        }

        public event EventHandler<EventArgs> Idle;

        public void Start()
        {
            lock (_performanceMonitorLock)
            {
                if (_performanceMonitorStarted)
                {
                    _logger.Debug("System idle monitor already started.");
                    return;
                }

                // Initialize does nothing after its first call, so settings changed later are not
                // picked up by a Stop and Start pair.
                Initialize();

                _performanceMonitor.DataCollected += PerformanceMonitorDataCollected;
                // The monitor samples at the configured check interval, five minutes by default.
                _performanceMonitor.Start(_performanceMonitoringInterval);
                _performanceMonitorStarted = true;
                _performanceMonitorStartedTimestamp = _clock.UtcNow;
            }

            _logger.Debug("Started system idle monitor.");
        }

        public void Stop()
        {
            lock (_performanceMonitorLock)
            {
                if (!_performanceMonitorStarted)
                {
                    _logger.Debug("System idle monitor already stopped.");
                    return;
                }

                _performanceMonitor.Stop();
                _performanceMonitor.DataCollected -= PerformanceMonitorDataCollected;
                _performanceMonitorStarted = false;
            }

            _logger.Debug("Stopped system idle monitor.");
        }

        public void Dispose()
        {
            _performanceMonitor?.Dispose();
        }

        private void Initialize()
        {
            if (_performanceMonitor != null)
            {
                return;
            }

            _performanceMonitor = _performanceMonitorFactory.Create(_timer);
            LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            // Defaults: CPU at most 20%, every disk at least 80% idle, a check every five minutes,
            // and a forced Idle after three hours.
            _maximumCpuUsage = _settings.Read(SettingsSections.Tasks, "MaximumIdleCpuLoad", 20.0f);
            _minimumDiskIdleTime = _settings.Read(SettingsSections.Tasks, "MinimumDiskIdleTime", 80.0f);
            _performanceMonitoringInterval = _settings.Read(SettingsSections.Tasks, "SystemIdleCheckInterval", TimeSpan.FromMinutes(5));
            _maxIdleWaitTime = _settings.Read(SettingsSections.Tasks, "MaximumIdleWaitTime", TimeSpan.FromHours(3));

            _logger.Debug("SystemIdleDetector configuration : MaximumIdleCpuLoad = {MaximumCpuUsage}%, MinimumDiskIdleTime = {MinimumDiskIdleTime}, SystemIdleCheckInterval = {SystemIdleCheckInterval}, MaximumIdleWaitTime = {MaximumIdleWaitTime}",
                                _maximumCpuUsage, _minimumDiskIdleTime, _performanceMonitoringInterval, _maxIdleWaitTime);
        }

        private void PerformanceMonitorDataCollected(object sender, PerformanceDataEventArgs e)
        {
            // Example: started at 10:00 with the three-hour default, a sample at 13:05 is past
            // 13:00 and raises Idle regardless of load. The timestamp is not reset here, so every
            // later sample until the next Stop or Start does the same.
            if (_performanceMonitorStartedTimestamp.Add(_maxIdleWaitTime) < _clock.UtcNow)
            {
                _logger.Debug("Maximum wait time for system Idle was reached. Executing tasks configured as Idle immediately.");
                Idle?.Invoke(this, EventArgs.Empty);
                return;
            }

            // A missing CPU reading does not block Idle; only a known value above the maximum
            // does.
            if (e.TotalCpuUsage.HasValue && e.TotalCpuUsage > _maximumCpuUsage)
            {
                _logger.Debug("Total CPU usage of {TotalCpuUsage}% is more than maximum CPU usage of {MaximumCpuUsage}, do not start scan", e.TotalCpuUsage, _maximumCpuUsage);
                return;
            }

            // One disk below the minimum is enough to block: with an 80% minimum, disks at 95% and
            // 60% idle give no Idle. A null disk map counts as no objection.
            if (e.DetailedDiskIdleTime != null && e.DetailedDiskIdleTime.Any(d => d.Value < _minimumDiskIdleTime))
            {
                var firstOccurrence = e.DetailedDiskIdleTime.First(d => d.Value < _minimumDiskIdleTime);
                _logger.Debug("Disk {Key} % idle time of {Value} is less than minimum % of idle time {MinimumDiskIdleTime}%, do not start scan", firstOccurrence.Key, firstOccurrence.Value, _minimumDiskIdleTime);
                return;
            }

            _logger.Debug("Idle system detected.");
            // Reached only when the wait has not expired and neither the CPU nor any disk objects.
            Idle?.Invoke(this, EventArgs.Empty);
        }
    }
}
