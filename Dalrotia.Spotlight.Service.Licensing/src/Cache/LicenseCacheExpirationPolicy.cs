/*
 * Supplies cache lifetimes for license mapping containers: each entry expires after its own
 * ExpiresIn value, while the stale timeout is a fixed 30 days whatever the entry holds.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing.Cache
{
    [ExportEx(typeof(ICacheExpirationPolicy<LicenseMappingContainer>))]
    internal class LicenseCacheExpirationPolicy : ICacheExpirationPolicy<LicenseMappingContainer>
    {
        public Maybe<TimeSpan> GetExpirationTimeout(LicenseMappingContainer value)
        {
            return value.ExpiresIn;
        }

        public Maybe<TimeSpan> GetStaleExpirationTimeout()
        {
            return TimeSpan.FromDays(30);
        }
    }
}
