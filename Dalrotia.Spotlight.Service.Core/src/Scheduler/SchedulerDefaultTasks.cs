/*
 * Registers the built-in scheduler tasks when Configure is called, adding each one that is missing
 * and adjusting the frequency or executor of each one that already exists. First-run times come
 * from two base times taken from the clock in the constructor. One lies a year in the past, so a
 * task added with it is already due. The other lies a day ahead. Random minute offsets spread the
 * start times of several tasks. The scheduler is reached lazily, so it is only resolved when the
 * first task is looked up.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISchedulerDefaultTasks))]
    public class SchedulerDefaultTasks : ISchedulerDefaultTasks
    {
        /// <summary>
        /// Resolved on first use through the Scheduler property, not in the constructor.
        /// </summary>
        private readonly Lazy<IScheduler> _scheduler;
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;
        private readonly IDownloadSource _downloadSource;
        private readonly DateTime _firstRunImmediate;
        private readonly DateTime _firstRunLater;

        private readonly Random _random = new Random();

        private IScheduler Scheduler => _scheduler.Value;

        public SchedulerDefaultTasks(Lazy<IScheduler> scheduler, IClock clock, IDownloadSource downloadSource, IGlobalSettings settings)
        {
            _scheduler = scheduler;
            _downloadSource = downloadSource;
            _clock = clock;
            _settings = settings;
            // Every task set up by this instance shares these two base times, so their offsets are
            // relative to the same clock reading.
            _firstRunImmediate = _clock.UtcNow.AddYears(-1); //subtract one year to avoid issues with testing with modified clock
            _firstRunLater = _clock.UtcNow.AddDays(1);
        }

        public void Configure()
        {
            // Each group only calls AddOrUpdateTask, so the order here sets the order in which
            // missing tasks are added to the scheduler.
            SetUpTradeComplianceTasks();
            SetUpLicensingTasks();
            SetUpExperimentsAndTriggersTasks();
            SetUpProductUpdateTasks();
            SetUpAntivirusTasks();
            SetUpSwuTasks();
            SetUpBackgroundScanTasks();
            SetUpRepairSfWUpdaterTasks();
        }

        private void SetUpTradeComplianceTasks()
        {
            // hourly
            AddOrUpdateTask(TaskExecutor.TradeComplianceCheck, TaskFrequency.Hourly, _firstRunImmediate.AddMinutes(1));
        }

        private void SetUpLicensingTasks()
        {
            AddDailyTask(TaskExecutor.UpdateAppInstances, _firstRunImmediate.AddMinutes(1));
            AddDailyTask(TaskExecutor.BgLicenseUpdate, _firstRunImmediate.AddMinutes(1));
            AddDailyTask(TaskExecutor.UpdateDevice, _firstRunImmediate.AddMinutes(2));
        }

        private void SetUpExperimentsAndTriggersTasks()
        {
            AddDailyTask(TaskExecutor.Heartbeat, _firstRunImmediate.AddMinutes(1));
            AddDailyTask(TaskExecutor.VerifyLicenseExpirationTrigger, _firstRunImmediate.AddMinutes(2));
            AddDailyTask(TaskExecutor.VerifyTrialLicenseTrigger, _firstRunImmediate.AddMinutes(2));
            /*
             * Important info: these 2 instructions *MUST* be executed
             * in this exact order. Otherwise, you might end up in a
             * deadlock state.
             */
            AddDailyTask(TaskExecutor.MarketingTrigger, _firstRunImmediate.AddMinutes(_random.Next(16, 30)));
            // Random.Next(16, 30) yields 16 to 29, so each trigger lands between 16 and 29 minutes
            // after the past base time, drawn independently.
            AddDailyTask(TaskExecutor.DailyNcpTrigger, _firstRunImmediate.AddMinutes(_random.Next(16, 30)));
        }

        private void SetUpProductUpdateTasks()
        {
            // A beta download source switches the update task to run once on next reboot;
            // otherwise it runs daily, with a first run about a day ahead plus 16 to 29 minutes.
            AddOrUpdateTask(TaskExecutor.ProductUpdate, 
                _downloadSource.IsBeta ? TaskFrequency.OnceOnNextReboot : TaskFrequency.Daily, 
                _firstRunLater.AddMinutes(_random.Next(16, 30)));
            // The offset is 75 to 88 minutes after the later base time.
            AddOrUpdateTask(TaskExecutor.CleanUpInstallers, TaskFrequency.Weekly, _firstRunLater.AddMinutes(_random.Next(75, 89)));
        }

        private void SetUpAntivirusTasks()
        {
            // The delay is in seconds from now, and the default of 0 makes the first AV update due
            // at the current time.
            var avFirstUpdateDelay = _settings.Read(SettingsSections.Scheduler, "AvUpdateFirstRunDelay", 0);
            AddDailyTask(TaskExecutor.LegacyAvSettingsExtractor, _firstRunLater.AddHours(1));
            AddOrUpdateTask(TaskExecutor.AvUpdate, TaskFrequency.Custom, _clock.UtcNow.AddSeconds(avFirstUpdateDelay));
        }

        private void SetUpSwuTasks()
        {
            // Random.Next(0, 1) always yields 0, so this first run is exactly the past base time.
            AddDailyTask(TaskExecutor.SwuScan, _firstRunImmediate.AddMinutes(_random.Next(0, 1)));
        }

        private void SetUpBackgroundScanTasks()
        {
            AddDailyTask(TaskExecutor.BackgroundScan, _firstRunLater, true);
        }

        private void SetUpRepairSfWUpdaterTasks()
        {
            // Next(30, 59) gives an offset of 30 to 58 minutes.
            AddDailyTask(TaskExecutor.RepairSfWUpdater, _firstRunLater.AddMinutes(_random.Next(30, 59)));
        }

        private void AddDailyTask(TaskExecutor taskExecutor, DateTime firstRun, bool runWhenIdle = false)
        {
            AddOrUpdateTask(taskExecutor, TaskFrequency.Daily, firstRun, runWhenIdle);
        }

        /// <summary>
        /// An existing task only gets its frequency and executor rewritten. Its first run,
        /// CatchMissed and RunWhenIdle stay as they were stored, so a new firstRun or runWhenIdle
        /// value here only affects newly created tasks.
        /// </summary>
        private void AddOrUpdateTask(TaskExecutor taskExecutor, TaskFrequency frequency, DateTime firstRun, bool runWhenIdle = false)
        {
            var taskId = Definitions.InternalTasks[taskExecutor];
            var executorId = Definitions.Executors[taskExecutor];

            var task = Scheduler.GetTask(taskId);

            // When GetTask gives the default value, no stored task has this id. A new internal
            // task is then created with CatchMissed on and no executor arguments.
            if (task == default(SchedulerTask))
            {
                Scheduler.AddTask(new SchedulerTask(taskId, TaskOrigin.Internal, new TaskSchedule
                {
                    Frequency = frequency,
                    CatchMissed = true,
                    RunWhenIdle = runWhenIdle
                }, executorId, null, TaskPermissions.None, firstRun));
                return;
            }

            // Skipping the update when nothing differs avoids an UpdateTask call, and with it a
            // save, on every start.
            if (task.Schedule.Frequency == frequency && task.ExecutorId == executorId)
            {
                return;
            }

            task.Schedule.Frequency = frequency;
            task.ExecutorId = executorId;

            Scheduler.UpdateTask(task);
        }
    }
}
