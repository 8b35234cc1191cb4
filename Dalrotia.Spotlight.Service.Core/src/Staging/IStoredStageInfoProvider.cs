/*
 * Returns when a named stage first occurred, as a Maybe that may be empty.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    interface IStoredStageInfoProvider
    {
        Maybe<DateTime> GetFirstOccurrence(string stageName);
    }
}
