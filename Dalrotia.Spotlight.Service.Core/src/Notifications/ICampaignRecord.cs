/*
 * Declares an optional last-shown UTC date and day-window checks that return Maybe<bool>, allowing
 * no answer.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ICampaignRecord
    {
        Maybe<DateTime> LastShownDateUtc { get; }

        Maybe<bool> WasLastShownWithinLast(int days);

        Maybe<bool> WasLastShownMoreThan(int daysAgo);
    }
}
