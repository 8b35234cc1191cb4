/*
 * Repairs scheduler tasks as they move between memory and storage. Each method changes the given
 * task in place and returns the same instance, so it can be chained in LINQ Select calls. Storage
 * applies CorrectSchedule and CorrectRunTimes when loading, and CorrectTimeStamps before each
 * save.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    [ExportEx(typeof(ISchedulerTaskCorrector))]
    internal class SchedulerTaskCorrector : ISchedulerTaskCorrector
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerTaskCorrector>();
        private readonly IClock _clock;

        public SchedulerTaskCorrector(IClock clock)
        {
            _clock = clock;
        }

        public SchedulerTask CorrectSchedule(SchedulerTask task)
        {
            // A weekly task with no weekday set is given the current UTC weekday, so it has a day
            // to run on.
            if (task.Schedule.Frequency == TaskFrequency.Weekly && task.Schedule.Days == TaskWeekDays.None)
            {
                task.Schedule.Days = _clock.UtcNow.DayOfWeek.ToTaskWeekDay();
                _logger.Information(
                    "Fixed scheduler task {TaskId} ({ExecutorName}): day of the week was not set for the weekly schedule.",
                    task.TaskId, task.ExecutorName);
            }

            return task;
        }

        /// <summary>
        /// Restores NextRun and LastRun from their stored Unix-second values. A property is only
        /// assigned when a value was present.
        /// </summary>
        public SchedulerTask CorrectRunTimes(SchedulerTask task)
        {
            TryConvertFromUnixTime(task.NextRunTimestamp, "next run")
                .MatchSome(nextRun => task.NextRun = nextRun);
            
            TryConvertFromUnixTime(task.LastRunTimestamp, "last run")
                .MatchSome(lastRun => task.LastRun = lastRun);

            return task;
        }
        
        /// <summary>
        /// This is the inverse of CorrectRunTimes. It copies the DateTime properties into the
        /// Unix-second fields that are persisted.
        /// </summary>
        public SchedulerTask CorrectTimeStamps(SchedulerTask task)
        {
            task.NextRunTimestamp = task.NextRun.ToUnixTimeSeconds();
            task.LastRunTimestamp = task.LastRun.ToUnixTimeSeconds();
            return task;
        }
        
        private Maybe<DateTime> TryConvertFromUnixTime(long value, string type)
        {
            // long.MinValue marks an unset timestamp, and None leaves the matching DateTime
            // property unchanged.
            if (value == long.MinValue)
            {
                return Maybe.None;
            }
            
            try
            {
                return DateUtils.FromUnixTimeSeconds(value);
            }
            catch (ArgumentOutOfRangeException e)
            {
                _logger.Error(e, "Failed to convert {Type} ({LastRunTimestamp})", type, value);
                // An out-of-range value is logged and turned into DateTime.MinValue instead of
                // leaving the old property value.
                return DateTime.MinValue;
            }
        }
    }
}
