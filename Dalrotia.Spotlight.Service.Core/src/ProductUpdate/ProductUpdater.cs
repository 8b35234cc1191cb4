/*
 * Scheduled product-update job. It first reports any pending weekly update result through
 * telemetry, then makes sure the separate updater Windows service is running. Service queries and
 * changes go through IServicesBackend. Execute always returns true, and failures inside RunUpdater
 * are logged rather than surfaced.
 */
using System;
using System.ServiceProcess;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Statistics;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.ProductUpdate
{
    [ExportEx(typeof(ISchedulerExecutor))]
    public class ProductUpdater : ISchedulerExecutor
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductUpdater>();

        private readonly IServicesBackend _servicesBackend;
        private readonly IWeeklyUpdateStats _weeklyUpdateStats;
        private readonly IEventTracker _eventTracker;
        private readonly string _updaterServiceName = ProductDefinitions.UpdaterServiceName;

        public ProductUpdater(IServicesBackend servicesBackend,
                              IWeeklyUpdateStats weeklyUpdateStats,
                              IEventTracker eventTracker)
        {
            _servicesBackend = servicesBackend;
            _weeklyUpdateStats = weeklyUpdateStats;
            _eventTracker = eventTracker;
        }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.ProductUpdate];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // The job is accepted only when no arguments are given; null and empty strings both
            // count.
            return string.IsNullOrEmpty(arguments);
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            SendUpdateStatistics();
            RunUpdater();
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true;
        }

        private void SendUpdateStatistics()
        {
            // An empty option means there is nothing to report, and MatchSome then runs nothing.
            var result = _weeklyUpdateStats.GetUpdateResult();
            _logger.Debug("Update statistics result: {Result}", result);
            result.MatchSome(some =>
            {
                // A failure for an update version that was already reported is not sent again; the
                // stats are still reset with the failure flag.
                if (some == WeeklyUpdateResult.Failure && _weeklyUpdateStats.IsSameUpdateVersion())
                {
                    _logger.Debug("Skipped reporting update failure: already reported for this update version");
                    _weeklyUpdateStats.Reset(true);
                    return;
                }
                _eventTracker.UpdateConsolidated(_weeklyUpdateStats.ToTelemetryParameters());
                // The Reset flag is true exactly when the reported result was a failure.
                _weeklyUpdateStats.Reset(some == WeeklyUpdateResult.Failure);
            });
        }

        private void RunUpdater()
        {
            _logger.Debug("Checking for updates ...");

            try
            {
                // The service is started only when its status is Stopped or could not be read; a
                // running, starting or paused service is left untouched.
                if (_servicesBackend.GetServiceStatus(_updaterServiceName, out var status)
                    && status != ServiceControllerStatus.Stopped)
                {
                    _logger.Information("{ServiceName} service is not stopped. Current status is {Status}", _updaterServiceName, status);
                    return;
                }

                // A disabled service cannot be started, so it is first switched to automatic with
                // delayed start. A failure of either change is only logged, and the start is
                // attempted anyway.
                if (_servicesBackend.GetServiceStartMode(_updaterServiceName, out var startMode) &&
                    startMode == ServiceStartMode.Disabled)
                {
                    _logger.Warning("{ServiceName} service is disabled. Enabling it again", _updaterServiceName);
                    if (!_servicesBackend.SetServiceStartMode(_updaterServiceName.ToString(), ServiceStartMode.Automatic))
                    {
                        _logger.Warning("Could not set ServiceStartMode for {ServiceName} service.", _updaterServiceName);
                    }

                    if (!_servicesBackend.DelayService(_updaterServiceName, true))
                    {
                        _logger.Warning("Could not set DelayedStart for {ServiceName} service.", _updaterServiceName);
                    }
                }

                _logger.Information("Starting {ServiceName} service...", _updaterServiceName);
                // Any exception here, from the queries or from the start, is caught below and
                // logged, so Execute still returns true.
                _servicesBackend.StartService(_updaterServiceName);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to start updater service {ServiceName}.", _updaterServiceName);
            }
        }
    }
}
