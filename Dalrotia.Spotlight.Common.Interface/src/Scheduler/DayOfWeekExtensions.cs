/*
 * Converts between .NET DayOfWeek values and the Task Scheduler TaskWeekDays flags. One direction
 * maps a single day to one flag; the other turns a combined flag set back into an array of days.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.TaskScheduler;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    public static class DayOfWeekExtensions
    {
        /// <summary>
        /// Maps one day to its single matching flag; results can be combined with bitwise OR to
        /// build a multi-day set.
        /// </summary>
        public static TaskWeekDays ToTaskWeekDay(this DayOfWeek day)
        {
            // Values of 7 or more wrap by modulo 7, so (DayOfWeek)8 becomes Monday. Negative
            // values are not wrapped and reach the default branch, which throws.
            if ((int) day >= 7)
                day = (DayOfWeek) ((int) day % 7);

            switch (day)
            {
                case DayOfWeek.Sunday:
                    return TaskWeekDays.Sunday;
                case DayOfWeek.Monday:
                    return TaskWeekDays.Monday;
                case DayOfWeek.Tuesday:
                    return TaskWeekDays.Tuesday;
                case DayOfWeek.Wednesday:
                    return TaskWeekDays.Wednesday;
                case DayOfWeek.Thursday:
                    return TaskWeekDays.Thursday;
                case DayOfWeek.Friday:
                    return TaskWeekDays.Friday;
                case DayOfWeek.Saturday:
                    return TaskWeekDays.Saturday;
                default:
                    throw new ArgumentException("Unsupported day of week value", nameof(day));
            }
        }

        /// <summary>
        /// Tests the seven day flags in Sunday-to-Saturday order, so the array is always ordered
        /// from Sunday whatever order the flags were set in. For example, Friday | Monday gives
        /// [Monday, Friday], and an empty set gives an empty array.
        /// </summary>
        public static DayOfWeek[] ToDaysOfWeek(this TaskWeekDays days)
        {
            List<DayOfWeek> result = new List<DayOfWeek>();
            if (days.HasFlag(TaskWeekDays.Sunday))
                result.Add(DayOfWeek.Sunday);
            if (days.HasFlag(TaskWeekDays.Monday))
                result.Add(DayOfWeek.Monday);
            if (days.HasFlag(TaskWeekDays.Tuesday))
                result.Add(DayOfWeek.Tuesday);
            if (days.HasFlag(TaskWeekDays.Wednesday))
                result.Add(DayOfWeek.Wednesday);
            if (days.HasFlag(TaskWeekDays.Thursday))
                result.Add(DayOfWeek.Thursday);
            if (days.HasFlag(TaskWeekDays.Friday))
                result.Add(DayOfWeek.Friday);
            if (days.HasFlag(TaskWeekDays.Saturday))
                result.Add(DayOfWeek.Saturday);

            return result.ToArray();
        }
    }
}
