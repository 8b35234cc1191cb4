/*
 * Serializable record of an update attempt identified only by its time stamp; two attempts are
 * equal when their time stamps are equal.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater
{
    [Serializable]
    public class UpdateAttempt
    {
        public UpdateAttempt(DateTimeOffset timeStamp)
        {
            TimeStamp = timeStamp;
        }

        public DateTimeOffset TimeStamp { get; }

        public override bool Equals(object obj)
        {
            if (!(obj is UpdateAttempt other))
                return false;
            // DateTimeOffset equality compares the instant, so the same moment expressed in
            // different offsets counts as the same attempt.
            return other.TimeStamp == TimeStamp;
        }

        public override int GetHashCode()
        {
            return TimeStamp.GetHashCode();
        }
    }
}
