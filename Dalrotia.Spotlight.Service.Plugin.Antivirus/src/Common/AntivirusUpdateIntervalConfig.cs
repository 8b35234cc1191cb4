/*
 * Reads and sets how often the antivirus update task recurs in the scheduler. AvUpdateTask looks
 * the task up afresh on each access, so both methods see the scheduler's current copy. Setting
 * replaces the whole schedule with a custom one. Reading falls back to two hours when the task is
 * missing.
 */
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// See <see cref="IAntivirusUpdateIntervalConfig"/>
    /// </summary>
    [ExportEx(typeof(IAntivirusUpdateIntervalConfig))]
    internal sealed class AntivirusUpdateIntervalConfig : IAntivirusUpdateIntervalConfig
    {
        /// <summary>
        /// Looks up the task by the definition registered for the AvUpdate executor. This may yield
        /// null, and both methods handle that case.
        /// </summary>
        private SchedulerTask AvUpdateTask => _scheduler.GetTask(Definitions.InternalTasks[TaskExecutor.AvUpdate]);

        private readonly IScheduler _scheduler;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusUpdateIntervalConfig>();

        public AntivirusUpdateIntervalConfig(IScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        /// <summary>
        /// See <see cref="IAntivirusUpdateIntervalConfig.SetRecurrenceInterval"/> for details.
        /// </summary>
        public bool SetRecurrenceInterval(TimeSpan interval)
        {
            // The task is read once so the null check and the update act on the same object.
            var task = AvUpdateTask;

            if (task is null)
            {
                _logger.Error("Unable to Set the recurrence interval {Interval}, since AvUpdate task doesn't exist", interval);
                return false;
            }

            // The schedule is replaced rather than edited, so earlier frequency settings are
            // dropped. CatchMissed is always set to true.
            task.Schedule = new TaskSchedule
            {
                Frequency = TaskFrequency.Custom,
                CatchMissed = true,
                CustomRecurrenceInterval = interval
            };

            return _scheduler.UpdateTask(task);
        }

        /// <summary>
        /// See <see cref="IAntivirusUpdateIntervalConfig.GetRecurrenceInterval"/>
        /// </summary>
        public TimeSpan GetRecurrenceInterval() => AvUpdateTask?.Schedule.CustomRecurrenceInterval ?? TimeSpan.FromHours(2);
    }
}
