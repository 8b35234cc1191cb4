using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public interface ICacheExpirationPolicy<in T>
    {
        /// <summary>
        /// How long a stored value stays fresh; None keeps it fresh for good.
        /// </summary>
        Maybe<TimeSpan> GetExpirationTimeout(T value);

        /// <summary>
        /// How long after its write an expired value may still be handed to the value factory as
        /// the stale value; None sets no limit.
        /// </summary>
        Maybe<TimeSpan> GetStaleExpirationTimeout();
    }
}
