/*
 * Copies scheduled scan jobs from the legacy antivirus into the application's own scheduler, but
 * only when the protection SDK is not installed. Import fetches all jobs through
 * IAntivirusScheduler. ImportJob turns each job into a SchedulerTask by deriving a schedule,
 * executor, argument string and permission level. A task already present with the same name and
 * arguments is skipped, and a newly added one gets the job's last run time. Enabled jobs other
 * than the two built-in scans are then disabled in the antivirus with a PUT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scheduler
{
    [ExportEx(typeof(ISchedulerJobsImporter))]
    public class AvSchedulerJobsImporter : ISchedulerJobsImporter
    {
        /// <inheritdoc />
        public string Name => "Av";

        private readonly IAntivirusScheduler _avScheduler;

        private readonly IScanProfileProvider _avProfiles;

        private readonly IScheduler _scheduler;

        private readonly IEndpointProtectionInfo _endpointProtectionInfo;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AvSchedulerJobsImporter>(Component.Scheduler);

        public AvSchedulerJobsImporter(IScanProfileProvider avProfiles, IAntivirusScheduler avScheduler,
            IScheduler scheduler, IEndpointProtectionInfo endpointProtectionInfo)
        {
            _avProfiles = avProfiles;
            _avScheduler = avScheduler;
            _scheduler = scheduler;
            _endpointProtectionInfo = endpointProtectionInfo;
        }

        /// <summary>
        /// Returns false when the SDK is present or the jobs do not arrive within timeout, and true
        /// otherwise, even if nothing was imported. Wait blocks the calling thread; after a timeout
        /// the request keeps running and its result is dropped. An exception while converting a
        /// job, such as an unknown mode, is not caught and leaves this method.
        /// </summary>
        public bool Import(TimeSpan timeout)
        {
            if (_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                _logger.Debug("AV Scheduler jobs importer is valid for legacy AV only.");
                
                return false;
            }

            int importedCount = 0;
            var schedulerJobsTask = _avScheduler.GetSchedulerJobsAsync();
            if (!schedulerJobsTask.Wait(timeout))
            {
                _logger.Warning("Failed to import AV Scheduler jobs: timeout expired");
                return false;
            }

            _logger.Debug("AV Scheduler jobs: {@Result}", schedulerJobsTask.Result);

            foreach (var job in schedulerJobsTask.Result)
            {
                if (ImportJob(job))
                {
                    importedCount++;
                }
            }

            _logger.Debug("Total jobs imported: {ImportedCount}", importedCount);

            return true;
        }

        /// <summary>
        /// Returns false for skipped jobs: the after-installation scan, a job with no profile whose
        /// ID is not built-in, or an existing task. Otherwise it returns true, including when
        /// AddTask fails. It changes avJob: an empty profile is filled in and Enabled may be
        /// cleared.
        /// </summary>
        private bool ImportJob(SchedulerJob avJob)
        {
            if (string.Equals(avJob.Attributes.Name, "scan_after_installation",
                StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var schedule = GetTaskSchedule(avJob.Attributes);
            // The schedule is built before the profile is filled in, and RunWhenIdle is set
            // afterwards. For example, an ID ending in procscan.avj with no profile becomes a
            // process.avp task that runs when idle.
            if (string.IsNullOrEmpty(avJob.Attributes.Profile))
            {
                if (avJob.Id.EndsWith("procscan.avj"))
                {
                    avJob.Attributes.Profile = "process.avp";
                    schedule.RunWhenIdle = true;
                }
                else if (avJob.Id.EndsWith("scanjob.avj"))
                {
                    avJob.Attributes.Profile = "quicksysscan.avp";
                    schedule.RunWhenIdle = true;
                }
                else
                {
                    return false;
                }
            }

            var schedulerTask = new SchedulerTask(avJob.Attributes.Name, TaskOrigin.Antivirus, schedule,
                Definitions.Executors[GetTaskExecutor(avJob)], GetTaskArguments(avJob.Attributes),
                GetTaskPermissions(avJob.Attributes));

            // Duplicates are found by name plus the computed argument string, so a second import
            // does not add the same job again.
            if (_scheduler.ContainsTask(schedulerTask.Name, schedulerTask.ExecutorArguments))
            {
                _logger.Debug("Skipped importing job \"{Name}\" skipped, since it exists already in scheduler",
                    avJob.Attributes.Name);
                return false;
            }

            if (_scheduler.AddTask(schedulerTask))
            {
                _logger.Debug("Imported scheduler job \"{Name}\"", avJob.Attributes.Name);
                UpdateLastRunTime(schedulerTask, avJob.Attributes.LastStartTimeUtc);
            }
            else
            {
                _logger.Error("Failed to add scheduler task \"{Name}\"", schedulerTask.Name);
                return true;
            }

            // Built-in scans keep their Enabled flag in the antivirus. Other enabled jobs are
            // written back with Enabled false once imported; that PUT is fire and forget, and a
            // failure is only logged.
            if (avJob.Attributes.Enabled && !IsBuildInScan(avJob))
            {
                avJob.Attributes.Enabled = false;
                _avScheduler.UpdateSchedulerJob(avJob);
            }

            return true;
        }

        private bool IsBuildInScan(SchedulerJob avJob)
        {
            return avJob.Id.EndsWith("procscan.avj") ||
                   avJob.Id.EndsWith("scanjob.avj");
        }

        /// <summary>
        /// A last start time in 1970 is ignored, so the task keeps the LastRun it was created with.
        /// Any other value is stored, and the task is updated in the scheduler.
        /// </summary>
        private void UpdateLastRunTime(SchedulerTask task, DateTime lastStartTime)
        {
            if (lastStartTime.Year == 1970)
            {
                return;
            }

            task.LastRun = lastStartTime;
            _scheduler.UpdateTask(task);
        }

        private TaskExecutor GetTaskExecutor(SchedulerJob avJob)
        {
            if (IsBuildInScan(avJob))
            {
                return TaskExecutor.AvScan;
            }

            return TaskExecutor.AvSchedulerJob;
        }

        /// <summary>
        /// Known profiles map to a profile argument. Custom and undefined profiles are matched by
        /// ID, ignoring case, against the list fetched anew from the profile provider on each call.
        /// The argument then carries that profile's search paths, or an empty path array when
        /// nothing matches.
        /// </summary>
        private string GetTaskArguments(SchedulerJobAttributes jobAttributes)
        {
            var scanProfile = AntivirusProfiles.GetScanProfile(jobAttributes.Profile);
            if (scanProfile == AvScanProfile.Undefined || scanProfile == AvScanProfile.Custom)
            {
                var profile = _avProfiles.GetScanProfiles().
                    FirstOrDefault(item => item.Id.Equals(jobAttributes.Profile, StringComparison.OrdinalIgnoreCase));

                if (profile != null)
                {
                    return new AvScheduledScanCustomArgument(profile.Attributes.Search.Path, jobAttributes.Name).ToString();
                }
                else
                {
                    _logger.Error("Can't retrieve arguments for custom scan {Profile}", jobAttributes.Profile);
                    return new AvScheduledScanCustomArgument(new string[0], jobAttributes.Name).ToString();
                }
            }
            else
            {
                return new AvScheduledScanProfileArgument(scanProfile, jobAttributes.Name).ToString();
            }
        }

        /// <summary>
        /// Checks the seven weekdays using the lowercased English enum name, and Contains compares
        /// exactly. So ["monday", "friday"] yields Monday | Friday, "Monday" would not match, and
        /// an empty list yields None.
        /// </summary>
        private TaskWeekDays GetTaskWeekDays(List<string> daysOfWeek)
        {
            var weekDays = TaskWeekDays.None;
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (daysOfWeek.Contains(day.ToString().ToLower()))
                {
                    weekDays |= day.ToTaskWeekDay();
                }
            }

            return weekDays;
        }

        /// <summary>
        /// Disabled jobs become on-demand tasks whatever their mode. If the last start is under a
        /// month old, a non-weekly task takes its time of day from that start, and a weekly task
        /// without days takes that start's weekday. A weekly task with no days and no recent run
        /// uses today's UTC weekday. Example: a daily job set for 03:00 that last ran ten days ago
        /// at 02:30 is scheduled at 02:30.
        /// </summary>
        private TaskSchedule GetTaskSchedule(SchedulerJobAttributes jobAttributes)
        {
            var taskDays = GetTaskWeekDays(jobAttributes.DaysOfWeek);

            // Translate antivirus frequency to scheduler task frequency
            // Antivirus frequency can be: daily, weekly, interval
            var taskFrequency = TaskFrequency.OnDemand;
            var startTime = jobAttributes.StartTimeUtc.TimeOfDay;
            if (jobAttributes.Enabled)
            {
                switch (jobAttributes.Mode)
                {
                    case "daily":
                        taskFrequency = TaskFrequency.Daily;
                        break;
                    case "weekly":
                        taskFrequency = TaskFrequency.Weekly;
                        break;
                    case "interval":
                        taskFrequency = GetFrequencyFromInterval(jobAttributes.Interval);
                        break;
                    default:
                        // Any other mode throws out of ImportJob and Import, ending the whole
                        // import instead of skipping this job.
                        throw new ArgumentOutOfRangeException("Unexpected mode: " + jobAttributes.Mode);
                }
            }

            // In the antivirus we have StartTime for next job (so might be in future), and LastStartTime which is the started time
            // so use startTime of last job, if it was reasonable recent: older then 1 month maybe not
            if (jobAttributes.LastStartTimeUtc > DateTime.Now.AddMonths(-1))
            {
                if (taskFrequency == TaskFrequency.Weekly)
                {
                    if (taskDays == TaskWeekDays.None)
                    {
                        taskDays |= jobAttributes.LastStartTimeUtc.DayOfWeek.ToTaskWeekDay();
                    }
                }
                else
                {
                    startTime = jobAttributes.LastStartTimeUtc.TimeOfDay;
                }
            }
            else if (taskFrequency == TaskFrequency.Weekly && taskDays == TaskWeekDays.None)
            {
                taskDays = DateTime.UtcNow.DayOfWeek.ToTaskWeekDay();
            }

            var taskSchedule = new TaskSchedule
            {
                CatchMissed = jobAttributes.StartMissedJob,
                Frequency = taskFrequency,
                Days = taskDays,
                Time = startTime
            };

            return taskSchedule;
        }

        /// <summary>
        /// Uses integer division: 1440 / 10080 = 0 gives Daily, and 20160 / 10080 = 2 gives Weekly.
        /// Zero and negative intervals also give Daily.
        /// </summary>
        private TaskFrequency GetFrequencyFromInterval(int interval)
        {
            return interval / 10080 <= 0 ? TaskFrequency.Daily : TaskFrequency.Weekly;
        }

        private TaskPermissions GetTaskPermissions(SchedulerJobAttributes jobAttributes)
        {
            var profile = AntivirusProfiles.GetScanProfile(jobAttributes.Profile);
            switch (profile)
            {
                case AvScanProfile.Custom:
                case AvScanProfile.Undefined:
                    return TaskPermissions.None; // new or not recognized one, most probably has UAC path

                case AvScanProfile.BackGuard:
                case AvScanProfile.Rescue:
                    return TaskPermissions.Full;

                default: // all other build in with UAC paths
                    return TaskPermissions.Editable;
            }
        }
    }
}
