/*
 * Exponential backoff with state: CalculateTimeout doubles the last value from a 5-minute start up
 * to a 60-minute cap. ResetTimeout clears that state and returns the 2-second nominal delay. The
 * stored value is not synchronized.
 */
using System;
using DryIocAttributes;

namespace Dalrotia.Oxygen.Common
{
    [ExportEx(typeof(IOxygenTimeouts), IfAlreadyExported.Keep)]
    public class OxygenTimeouts : IOxygenTimeouts
    {
        private const int SLEEPFACTOR = 2;
        private readonly TimeSpan _nominalDelay =  TimeSpan.FromSeconds(2);
        private readonly TimeSpan _shortDelay = TimeSpan.FromSeconds(30);
        private TimeSpan _lastTimeout = new TimeSpan(0, 0, 0);
        private readonly TimeSpan _minSleep = TimeSpan.FromMinutes(5);
        private readonly TimeSpan _maxSleep = TimeSpan.FromMinutes(60);

        public TimeSpan CurrentTimeout => _lastTimeout;
        public TimeSpan NominalTimeout => _nominalDelay;
        public TimeSpan ShortTimeout => _shortDelay;

        public TimeSpan CalculateTimeout()
        {
            double newTimeout = _lastTimeout.TotalMilliseconds;

            // Zero means no backoff is in progress. The sequence runs 5, 10, 20, 40, 60, 60
            // minutes.
            if (newTimeout == 0)
                newTimeout = _minSleep.TotalMilliseconds;
            else
            {
                newTimeout *= SLEEPFACTOR;
                if (newTimeout > _maxSleep.TotalMilliseconds)
                    newTimeout = _maxSleep.TotalMilliseconds;
            }

            _lastTimeout = TimeSpan.FromMilliseconds(newTimeout);
            return _lastTimeout;
        }

        public TimeSpan ResetTimeout()
        {
            _lastTimeout = TimeSpan.FromMilliseconds(0);
            // Returns the nominal delay, while CurrentTimeout reads zero afterwards.
            return NominalTimeout;
        }
    }
}
