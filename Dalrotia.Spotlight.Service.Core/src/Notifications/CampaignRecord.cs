/*
 * Answers questions about when a campaign was last shown. It fetches the date through the supplied
 * function on every call and measures elapsed time against the injected clock. Every answer is
 * empty when no date is stored.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    internal sealed class CampaignRecord : ICampaignRecord
    {
        private readonly Func<Maybe<DateTime>> _getLastShownDate;
        private readonly IClock _clock;

        public CampaignRecord(Func<Maybe<DateTime>> getLastShownDate, IClock clock)
        {
            _getLastShownDate = getLastShownDate;
            _clock = clock;
        }

        public Maybe<DateTime> LastShownDateUtc => _getLastShownDate();

        public Maybe<bool> WasLastShownWithinLast(int days)
        {
            Maybe<bool> wasMoreThan = WasLastShownMoreThan(days);
            // Exact negation of WasLastShownMoreThan, so a gap of exactly days whole days counts
            // as within.
            return wasMoreThan.Select(x => !x);
        }

        public Maybe<bool> WasLastShownMoreThan(int daysAgo)
        {
            return LastShownDateUtc.Select(date => DaysSince(date) > daysAgo);
        }

        private int DaysSince(DateTime date)
        {
            // TimeSpan.Days truncates to whole days: 2 days 23 hours gives 2, so
            // WasLastShownMoreThan(2) is false.
            return _clock.UtcNow.Subtract(date).Days;
        }
    }
}
