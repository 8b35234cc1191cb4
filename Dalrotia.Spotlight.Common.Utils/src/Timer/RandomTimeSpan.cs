/*
 * Returns random time spans between two bounds, drawn at tick resolution from 8 random bytes.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Timer
{
    public class RandomTimeSpan : IRandomTimeSpan
    {
        private readonly Random _random = new Random();

        private readonly long _minValue;
        private readonly long _maxValue;

        public RandomTimeSpan(TimeSpan minValue, TimeSpan maxValue)
        {
            _minValue = minValue.Ticks;
            _maxValue = maxValue.Ticks;
        }

        public TimeSpan GetNext()
        {
            return TimeSpan.FromTicks(_minValue == _maxValue ? _maxValue : GetRandomLong(_minValue, _maxValue));
        }

        private long GetRandomLong(long min, long max)
        {
            var buf = new byte[8];
            _random.NextBytes(buf);
            // The remainder lies strictly between -(max - min) and max - min, so its absolute
            // value plus min falls in [min, max) and the maximum itself is never returned.
            return (Math.Abs(BitConverter.ToInt64(buf, 0) % (max - min))) + min;
        }
    }
}
