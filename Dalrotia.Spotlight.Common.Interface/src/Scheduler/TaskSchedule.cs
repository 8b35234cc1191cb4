/*
 * Holds when a scheduled task runs, as frequency, weekdays, time, day of month, a custom interval
 * and two flags, with value equality over all seven settings. A separate Json.NET converter writes
 * TaskWeekDays as a bare integer and reads it back only from one.
 */
using Newtonsoft.Json;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    [Serializable]
    public sealed class TaskSchedule : IEquatable<TaskSchedule>
    {
        /// <summary>
        /// Time starts at TimeSpan.MinValue rather than midnight, so a schedule whose time was
        /// never set can be told apart from one set to 00:00.
        /// </summary>
        public TaskSchedule()
        {
            Frequency = TaskFrequency.Weekly;
            Days = TaskWeekDays.None;
            Time = TimeSpan.MinValue;
            DayOfMonth = 1;
            CatchMissed = false;
            CustomRecurrenceInterval = TimeSpan.FromHours(2);
            RunWhenIdle = false;
        }

        public TaskFrequency Frequency { get; set; }
        public TaskWeekDays Days { get; set; }
        public TimeSpan Time { get; set; }
        public int DayOfMonth { get; set; }
        public bool CatchMissed { get; set; }
        public bool RunWhenIdle { get; set; }
        public TimeSpan CustomRecurrenceInterval { get; set; }

        public bool Equals(TaskSchedule other)
        {
            // There is no operator overload on this class, so this is a plain reference check
            // against null.
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            return Frequency == other.Frequency
                && Days == other.Days
                && Time.Equals(other.Time)
                && DayOfMonth == other.DayOfMonth
                && CatchMissed == other.CatchMissed
                && RunWhenIdle == other.RunWhenIdle
                && CustomRecurrenceInterval.Equals(other.CustomRecurrenceInterval);
        }

        public override string ToString()
        {
            return $"Frequency:{Frequency}, " +
                $"Days:{Days}, " +
                $"Time:{Time}, " +
                $"DayOfMonth:{DayOfMonth}, " +
                $"CatchMissed:{CatchMissed}, " +
                $"RunWhenIdle:{RunWhenIdle}, " +
                $"CustomRecurrenceInterval:{CustomRecurrenceInterval}";
        }
    }

    public class TaskWeekDaysJsonConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Json.NET reads integers as long, and Convert.ToInt32 throws OverflowException
            // outside the int range; the cast does not check that the number is a defined
            // TaskWeekDays member.
            if (reader.TokenType == JsonToken.Integer)
            {
                return (TaskWeekDays)Convert.ToInt32(reader.Value);
            }

            // Any other token, including a weekday name given as a string, is rejected.
            throw new JsonSerializationException($"Unexpected token {reader.TokenType} when parsing value.");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Writes the value as a JSON number, the form ReadJson expects.
            writer.WriteValue((int) value);
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims every type, so the converter has to be attached only where a TaskWeekDays
            // value is read or written.
            return true;
        }
    }
}
