/*
 * Registers the predefined scheduled scans with the scheduler on protection SDK installations.
 * Create walks the predefined scans and formats each one's profile and task name into executor
 * arguments. It adds a task only if the scheduler holds no task with that name and those
 * arguments, so repeated calls do not create duplicates. Each added task uses the AvScan executor
 * id, the same id AvScanExecutor reports.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(IPredefinedJobsCreator))]
    public class AvSchedulerPredefinedJobCreator : IPredefinedJobsCreator
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AvSchedulerPredefinedJobCreator>(Component.Protection);
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IScheduler _scheduler;
        private readonly IPredefinedScheduledScans _predefinedScheduledScans;

        public AvSchedulerPredefinedJobCreator(IEndpointProtectionInfo endpointProtectionInfo,
            IScheduler scheduler, IPredefinedScheduledScans predefinedScheduledScans)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _predefinedScheduledScans = predefinedScheduledScans;
            _scheduler = scheduler;
        }
        public bool Create()
        {
            // Starts true, so if there is nothing to add, or every task already exists, Create
            // returns true.
            var result = true;
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                _logger.Debug("AV Scheduler predefined jobs creator is only enabled for Endpoint Protection SDK installations.");
                // False here means the creator was skipped, not that an add failed.
                return false;
            }

            foreach (var scanjob in _predefinedScheduledScans.Scans)
            {
                var executorArgs = new AvScheduledScanProfileArgument(scanjob.Profile, scanjob.TaskName).ToString();

                if (!_scheduler.ContainsTask(scanjob.TaskName, executorArgs))
                {
                    // The &= keeps the loop going after a failed add: adds that succeed, fail,
                    // then succeed give false overall, and the two successful tasks still stay
                    // registered.
                    result &= CreatePredefinedJob(scanjob, executorArgs);
                }
            }
            _logger.Debug("AV Scheduler predefined jobs creator result : {Result}", result);
            return result;
        }

        private bool CreatePredefinedJob(PredefinedScheduledScan scanjob, string executorArgs)
        {
            // Tasks are created editable with the antivirus origin; the schedule comes straight
            // from the predefined scan.
            var task = new SchedulerTask
            {
                Name = scanjob.TaskName,
                ExecutorId = Definitions.Executors[TaskExecutor.AvScan],
                ExecutorArguments = executorArgs,
                Permissions = TaskPermissions.Editable,
                Origin = TaskOrigin.Antivirus,
                Schedule = scanjob.Schedule
            };
            return _scheduler.AddTask(task);
        }
    }
}
