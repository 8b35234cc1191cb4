/*
 * Brings the scheduler's antivirus tasks in line with the predefined scan definitions. Update
 * first deletes several settings keys from the scheduler section. It then picks each scheduler
 * task that matches a predefined scan by name, or, for the "Active process scan" and "Quick scan"
 * definitions, by a legacy executor signature. Each matched task whose frequency differs or that
 * is not editable is rewritten and saved through the scheduler. The result is false when no task
 * matches or when any save fails.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(Dalrotia.Spotlight.Common.Interface.Scheduler.IPredefinedJobsUpdater))]
    public class
        AvSchedulerPredefinedJobsUpdater : Dalrotia.Spotlight.Common.Interface.Scheduler.IPredefinedJobsUpdater
    {
        private readonly IPredefinedScheduledScans _predefinedScheduledScans;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AvSchedulerPredefinedJobsUpdater>();
        private readonly IScheduler _scheduler;
        private readonly IGlobalSettings _settings;

        public AvSchedulerPredefinedJobsUpdater(IScheduler scheduler, IPredefinedScheduledScans predefinedScheduledScans,
            IGlobalSettings settings)
        {
            _scheduler = scheduler;
            _predefinedScheduledScans = predefinedScheduledScans;
            _settings = settings;
        }

        /// <summary>
        /// Identifies this updater among the predefined-jobs updaters.
        /// </summary>
        public string Name => "AvPredefined";

        public bool Update()
        {
            // The key cleanup runs first, so it happens even when no matching tasks are found.
            DeleteOutdatedRegKey();

            var result = true;
            // Null entries in the scheduler's task list are skipped before matching.
            var avPredefinedTasks = _scheduler.Tasks.Where(task => task != null && IsPredefinedScheduledScan(task))
                .ToList();
            if (!avPredefinedTasks.Any())
            {
                _logger.Warning("AV Scheduler predefined jobs updater: No predefined av jobs found.");
                // Having no matching task counts as a failed update.
                return false;
            }

            // With &=, the remaining tasks are still processed after a failure, but a single false
            // makes the overall result false.
            avPredefinedTasks.ForEach(
                task => { result &= UpdatePredefinedScan(task); });

            _logger.Debug("AV Scheduler predefined jobs updater result : {Result}", result);

            return result;
        }

        // this method is used to clean up outdated registry keys
        private void DeleteOutdatedRegKey()
        {
            // Each key gets the same suffix; for example, "AvScans" becomes
            // "AvScansPredefinedJobsUpdated".
            new List<string>
            {
                "Av",
                "AvScans",
                "AvScansIdle",
                "AvScansIdleEditable",
                "AvFrequency",
            }.ForEach(key =>
                _settings.Delete(Dalrotia.Spotlight.Common.Utils.Settings.SettingsSections.Scheduler,
                    key + "PredefinedJobsUpdated"));
        }

        private bool IsPredefinedScheduledScan(SchedulerTask task)
        {
            return GetPredefinedScanForTask(task).HasValue();
        }

        private Maybe<PredefinedScheduledScan> GetPredefinedScanForTask(SchedulerTask task)
        {
            // Takes the first definition that matches by exact task name or through one of the two
            // legacy checks, so the order of Scans decides which definition wins when several
            // match.
            return _predefinedScheduledScans.Scans.FirstOrNone(scan =>
                scan.TaskName == task.Name
                || (scan.TaskName == "Active process scan" && IsLegacyProcessScanTask(task)
                    || scan.TaskName == "Quick scan" && IsLegacyQuickScanTask(task)));
        }

        private bool IsLegacyQuickScanTask(SchedulerTask task)
        {
            return IsLegacyScanTask(task, Dalrotia.Spotlight.Common.Interface.Services.Antivirus.AvScanProfile.Quick);
        }

        private bool IsLegacyProcessScanTask(SchedulerTask task)
        {
            return IsLegacyScanTask(task, Dalrotia.Spotlight.Common.Interface.Services.Antivirus.AvScanProfile.Processes);
        }

        private bool IsLegacyScanTask(SchedulerTask task,
            Dalrotia.Spotlight.Common.Interface.Services.Antivirus.AvScanProfile profile)
        {
            // A legacy task must come from antivirus, use the AvScan executor, and have arguments
            // exactly equal to the serialized legacy argument built from the profile and the
            // task's own name.
            return task.Origin == TaskOrigin.Antivirus 
                && task.ExecutorId == Definitions.Executors[TaskExecutor.AvScan]
                   && task.ExecutorArguments == GetLegacyExecutorArgs(profile, task.Name);
        }

        private string GetLegacyExecutorArgs(Dalrotia.Spotlight.Common.Interface.Services.Antivirus.AvScanProfile profile,
            string taskName)
        {
            return new AvScheduledScanProfileArgument(profile, taskName).ToString();
        }

        private bool UpdatePredefinedScan(SchedulerTask task)
        {
            var result = true;
            GetPredefinedScanForTask(task).MatchSome(scanJob =>
            {
                // The task is only rewritten when the frequency differs or it is not editable.
                // When only permissions differ, the task keeps its own time and days; when the
                // frequency differs, time and days are also replaced. For example, a daily task
                // with a weekly definition takes the definition's frequency, time and days.
                if (task.Schedule.Frequency != scanJob.Schedule.Frequency
                    || task.Permissions != TaskPermissions.Editable)
                {
                    if (task.Schedule.Frequency != scanJob.Schedule.Frequency)
                    {
                        task.Schedule.Frequency = scanJob.Schedule.Frequency;
                        task.Schedule.Time = scanJob.Schedule.Time;
                        task.Schedule.Days = scanJob.Schedule.Days;
                    }

                    if (task.Permissions != TaskPermissions.Editable)
                    {
                        task.Permissions = TaskPermissions.Editable;
                    }

                    // A task needing no change, or one with no matching definition, leaves the
                    // result true.
                    result = _scheduler.UpdateTask(task);
                    _logger.Debug("Updating task {Name} finished with result : {Result}", task.Name, result);
                }
            });
            return result;
        }
    }
}
