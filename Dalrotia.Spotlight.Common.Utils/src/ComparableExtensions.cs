using System;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Which ends of an interval belong to it.
    /// </summary>
    public enum IntervalBorder
    {
        None,
        Left,
        Right,
        LeftAndRight
    }

    public static class ComparableExtensions
    {
        /// <summary>
        /// By default both ends belong to the interval.
        /// </summary>
        public static bool IsBetween<T>(this T value, T from, T to, IntervalBorder border = IntervalBorder.LeftAndRight)
            where T : IComparable<T>
        {
            var fromComparison = value.CompareTo(from);
            var toComparison = value.CompareTo(to);
            var afterFrom = border == IntervalBorder.Left || border == IntervalBorder.LeftAndRight ? fromComparison >= 0 : fromComparison > 0;
            var beforeTo = border == IntervalBorder.Right || border == IntervalBorder.LeftAndRight ? toComparison <= 0 : toComparison < 0;
            return afterFrom && beforeTo;
        }

        public static T Clamp<T>(this T value, T min, T max)
            where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }

            return value.CompareTo(max) > 0 ? max : value;
        }
    }

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Adds the time span, stopping at DateTime.MaxValue or MinValue instead of overflowing.
        /// </summary>
        public static DateTime SafeAdd(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan > TimeSpan.Zero && DateTime.MaxValue - dateTime < timeSpan)
            {
                return DateTime.MaxValue;
            }

            if (timeSpan < TimeSpan.Zero && dateTime - DateTime.MinValue < timeSpan.Negate())
            {
                return DateTime.MinValue;
            }

            return dateTime + timeSpan;
        }
    }
}
