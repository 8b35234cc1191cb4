/*
 * Expiration policy that reports no timeout for any value and no stale timeout, exposed as one
 * shared Instance per T.
 */
using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public class NeverExpirePolicy<T> : ICacheExpirationPolicy<T>
    {
        public static NeverExpirePolicy<T> Instance { get; } = new NeverExpirePolicy<T>();

        public Maybe<TimeSpan> GetExpirationTimeout(T value) => Maybe.None;

        public Maybe<TimeSpan> GetStaleExpirationTimeout() => Maybe.None;
    }
}
