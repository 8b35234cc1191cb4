using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    ///     A struct representing a time interval
    /// </summary>
    [DataContract]
    public readonly struct TimeInterval
    {
        /// <summary>
        /// Closed interval; an empty interval (start equals end) is allowed and contains its single
        /// instant.
        /// </summary>
        public TimeInterval(DateTimeOffset start, DateTimeOffset end)
        {
            if (end < start) throw new ArgumentException("The end must be greater than or equal to the start");

            Start = start;
            End = end;
        }

        [DataMember] public DateTimeOffset Start { get; }

        [DataMember] public DateTimeOffset End { get; }

        /// <summary>
        ///     Determines whether the specified date is inside the interval
        /// </summary>
        /// <param name="dateTime">DateTime object to be checked</param>
        /// <returns>True if contained, false otherwise</returns>
        public bool Contains(DateTimeOffset dateTime)
        {
            // Both ends are inclusive. DateTimeOffset compares instants, so offsets do not matter.
            return Start <= dateTime && End >= dateTime;
        }

        public override bool Equals(object obj)
        {
            if (obj is TimeInterval)
            {
                var other = (TimeInterval) obj;
                // Equals on DateTimeOffset compares UTC instants, so the same moment with
                // different offsets counts as equal.
                return Start.Equals(other.Start) && End.Equals(other.End);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return (Start, End).GetHashCode();
        }

        public override string ToString()
        {
            return $"{Start} - {End}";
        }
    }
}
