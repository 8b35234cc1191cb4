/*
 * Holds weekly update statistics: version strings, a start date, and integer counters keyed by
 * updater type and statistic.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    public interface IWeeklyUpdateStatsStorage
    {
        string OldVersion { get; set; }
        string NewVersion { get; set; }
        string AttemptedUpdateVersion { get; set; }
        DateTime StartDate { get; set; }
        /// <summary>
        /// Counters are addressed by the pair, which gives 2 × 3 = 6 slots, for example
        /// (FallbackUpdater, Failures).
        /// </summary>
        int Get(UpdaterType updaterType, Statistic statistic);
        void Set(UpdaterType updaterType, Statistic statistic, int value);
        void Delete(UpdaterType updaterType, Statistic statistic);
        void Reset(bool rememberUpdateVersion);
    }

    public enum UpdaterType
    {
        SpotlightUpdater,
        FallbackUpdater
    }

    public enum Statistic
    {
        AttemptStarted,
        Attempts,
        Failures
    }

    /// <summary>
    /// Undefined is 0, so a default value reads as Undefined.
    /// </summary>
    public enum WeeklyUpdateResult
    {
        Undefined,
        Success,
        Failure
    }
}
