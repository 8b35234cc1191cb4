/*
 * Holds a cached value with its creation time and an optional timeout, and decides whether it is
 * still valid at a given moment.
 */
using System;
using Dalrotia.Common.Utils;

namespace Dalrotia.Spotlight.Common.Utils.Caching.Implementation
{
    public class CacheObject<T> : CacheObject
    {
        public CacheObject(T value, DateTime createdDate, TimeSpan? expirationTimeout) : base(createdDate, expirationTimeout) =>
            Value = value;

        public T Value { get; }
    }

    public abstract class CacheObject
    {
        protected CacheObject(DateTime createdDate, TimeSpan? expirationTimeout)
        {
            CreatedDate = createdDate;
            ExpirationTimeout = expirationTimeout;
        }

        public DateTime CreatedDate { get; }
        public TimeSpan? ExpirationTimeout { get; }

        /// <summary>
        /// A custom timeout overrides the stored one. No timeout means always valid, and zero or
        /// negative means never valid. Otherwise the entry is valid from CreatedDate to CreatedDate
        /// plus timeout, both borders included: created at 10:00 with 5 minutes gives 10:00 to
        /// 10:05.
        /// </summary>
        public virtual bool IsValidAt(DateTime checkDate, TimeSpan? customExpirationTimeout = null)
        {
            var timeout = customExpirationTimeout ?? ExpirationTimeout;
            if (timeout == null)
                return true;
            if (timeout <= TimeSpan.Zero)
                return false;
            return checkDate.IsBetween(CreatedDate, CreatedDate.SafeAdd(timeout.Value), IntervalBorder.LeftAndRight);
        }
    }
}
