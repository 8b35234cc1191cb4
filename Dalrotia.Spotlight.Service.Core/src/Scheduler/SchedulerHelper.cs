/*
 * Provides date arithmetic for schedules. It finds the next occurrence of a weekday, the earliest
 * of a set of weekdays, or a day of the month, and it merges selected time parts into a date.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using static System.Math;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public static class SchedulerHelper
    {
        /// <summary>
        /// With start on a Wednesday (3) and day Monday (1), (1 - 3 + 7) % 7 = 5 days are added.
        /// The same weekday gives 0, which becomes 7, so the result is always strictly after start.
        /// </summary>
        public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
        {
            //Compute days to add
            var daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;

            return start.AddDays(daysToAdd == 0 ? 7 : daysToAdd);
        }

        public static DateTime GetNextScheduledDay(this DateTime start, TaskWeekDays days)
        {
            var nextDays = days.ToDaysOfWeek()
                .Select(dayOfWeek => GetNextWeekday(start, dayOfWeek))
                .OrderBy(d => d);

            // An empty day set yields DateTime.MaxValue, which never becomes due.
            return nextDays.DefaultIfEmpty(DateTime.MaxValue).First();
        }

        /// <summary>
        /// The requested day is clamped to the month length. From 15 January with day 31, 16 days
        /// are added to reach 31 January. From 31 January with day 31, the date moves to February
        /// and is clamped to 28 (or 29). The same-month branch keeps the input's Kind, while the
        /// next-month branch always builds a UTC value.
        /// </summary>
        public static DateTime GetNextScheduledMonth(this DateTime start, int dayOfMonth)
        {
            var dayInCurrentMonth = Min(dayOfMonth, DateTime.DaysInMonth(start.Year, start.Month));
            if (start.Day < dayInCurrentMonth)
            {
                return start.AddDays(dayInCurrentMonth - start.Day);
            }

            start = start.AddMonths(1);

            //Adjust the requested day if this month don't have enough days
            var day = Min(dayOfMonth, DateTime.DaysInMonth(start.Year, start.Month));

            return new DateTime(start.Year, start.Month, day, start.Hour, start.Minute, start.Second, start.Millisecond, DateTimeKind.Utc);
        }

        /// <summary>
        /// Takes a date and a time and run a custom merge between them.
        /// </summary>
        public static DateTime WithTime(this DateTime date, TimeSpan time, TimePart include = TimePart.All)
        {
            // TimeSpan.MinValue means that no time is set, and the date is returned untouched.
            if (time == TimeSpan.MinValue)
            {
                return date;
            }

            // Only the time parts whose flag is set come from time. The others keep the date's
            // values, and any whole days inside time are ignored because only its Hours to
            // Milliseconds components are read.
            var result = new DateTime(
                    date.Year,
                    date.Month,
                    date.Day,
                    include.HasFlag(TimePart.Hours) ? time.Hours : date.Hour,
                    include.HasFlag(TimePart.Minutes) ? time.Minutes : date.Minute,
                    include.HasFlag(TimePart.Seconds) ? time.Seconds : date.Second,
                    include.HasFlag(TimePart.Milliseconds) ? time.Milliseconds : date.Millisecond,
                    DateTimeKind.Utc);

            return result;
        }
    }
}
