/*
 * Counts update attempts and failures per updater type in a cached storage and turns them into a
 * weekly success or failure verdict and telemetry parameters. Callers wrap each attempt in
 * TrackAttemptStart and TrackAttemptEnd, and an attempt still open when the next one starts is
 * counted as a failure. A verdict exists only when the collection window is 7 to 14 whole days old
 * and no attempt is open. The storage is cleared when the window has expired or the counters are
 * inconsistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    [ExportEx(typeof(IWeeklyUpdateStats))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WeeklyUpdateStats : IWeeklyUpdateStats
    {
        /// <summary>
        /// A window of 6 whole days still returns None, since statistics are still being collected.
        /// </summary>
        private const int CollectionPeriodInDays = 7;
        /// <summary>
        /// At 15 days or more the statistics are discarded instead of reported.
        /// </summary>
        private const int CollectionExpirationInDays = 7 + 7;

        private readonly IWeeklyUpdateStatsCachedStorage _storage;
        private readonly IClock _clock;

        private readonly ILogger _logger = LoggerFactory.GetLogger<WeeklyUpdateResult>();

        public WeeklyUpdateStats(IWeeklyUpdateStatsCachedStorage storage, IClock clock)
        {
            _storage = storage;
            _clock = clock;
        }

        public Maybe<WeeklyUpdateResult> GetUpdateResult()
        {
            return GetUpdateResult(false);
        }

        public bool IsSameUpdateVersion()
        {
            return _storage.NewVersion == _storage.AttemptedUpdateVersion;
        }

        public void TrackAttemptStart(UpdaterType updaterType)
        {
            // A flag of 1 means the previous attempt never reported its end, so it is closed as a
            // failure before this one is counted.
            if (_storage.Get(updaterType, Statistic.AttemptStarted) == 1)
            {
                TrackAttemptEnd(updaterType, attemptSucceeded: false);
            }

            _storage.Set(updaterType, Statistic.AttemptStarted, 1);
            var attempts = _storage.Get(updaterType, Statistic.Attempts);
            _storage.Set(updaterType, Statistic.Attempts, attempts + 1);
        }

        public void TrackAttemptEnd(UpdaterType updaterType, bool attemptSucceeded)
        {
            // The flag is cleared for both outcomes, which is why this comes before the early
            // return for a success.
            _storage.Delete(updaterType, Statistic.AttemptStarted);
            if (attemptSucceeded)
            {
                return;
            }

            var failures = _storage.Get(updaterType, Statistic.Failures);
            _storage.Set(updaterType, Statistic.Failures, failures + 1);
        }

        public void SetVersions(string oldVersion, string newVersion)
        {
            _storage.OldVersion = oldVersion;
            _storage.NewVersion = newVersion;
        }

        public Dictionary<string, object> ToTelemetryParameters()
        {
            // Entries are evaluated in order, so the counters and versions are read before
            // GetUpdateResult(true), which may reset the storage; a None result is reported as
            // Undefined.
            return new Dictionary<string, object>
            {
                {"Spotlight Updater Attempts", _storage.Get(UpdaterType.SpotlightUpdater, Statistic.Attempts)},
                {"Spotlight Updater Failures", _storage.Get(UpdaterType.SpotlightUpdater, Statistic.Failures)},
                {"Fallback Updater Attempts", _storage.Get(UpdaterType.FallbackUpdater, Statistic.Attempts)},
                {"Fallback Updater Failures", _storage.Get(UpdaterType.FallbackUpdater, Statistic.Failures)},
                {"Old Version", _storage.OldVersion},
                {"New Version", _storage.NewVersion},
                {"Result", GetUpdateResult(true).ValueOr(WeeklyUpdateResult.Undefined).ToString()}
            };
        }

        public void Reset(bool rememberUpdateVersion)
        {
            _storage.Reset(rememberUpdateVersion);
        }

        private Maybe<WeeklyUpdateResult> GetUpdateResult(bool useCache)
        {
            if (!useCache)
            {
                // Only the public overload reloads the storage, while telemetry works on the
                // cached values.
                _storage.Refresh();
            }

            // Only whole days count, so 6 days 23 hours yields 6.
            var collectionPeriod = (_clock.UtcNow - _storage.StartDate).Days;

            if (collectionPeriod < CollectionPeriodInDays)
            {
                _logger.Verbose("Update statistics is collecting (started {Days} days ago)", collectionPeriod);
                return Maybe.None;
            }

            var updaters = (Enum.GetValues(typeof(UpdaterType)) as IEnumerable<UpdaterType>).ToList();
            // An open attempt on any updater postpones the verdict without clearing the data.
            if (updaters.Any(updater => _storage.Get(updater, Statistic.AttemptStarted) != 0))
            {
                _logger.Debug("An update attempt is not ended yet");
                return Maybe.None;
            }

            if (collectionPeriod > CollectionExpirationInDays)
            {
                _logger.Debug("Update statistics is expired (started {Days} days ago)", collectionPeriod);
                _storage.Reset(rememberUpdateVersion: false);
                return Maybe.None;
            }

            if (updaters.All(updater => _storage.Get(updater, Statistic.Attempts) == 0))
            {
                _logger.Debug("No update attempts for last {Days} days", collectionPeriod);
                return Maybe.None;
            }

            // Each failure follows a counted start, so more failures than attempts means the data
            // is corrupted.
            if (updaters.Any(updater => _storage.Get(updater, Statistic.Failures) > _storage.Get(updater, Statistic.Attempts)))
            {
                _logger.Error("Spotlight Update statistics is corrupted");
                _storage.Reset(rememberUpdateVersion: false);
                return Maybe.None;
            }

            // Success needs at least one updater with fewer failures than attempts. Spotlight 3/3
            // with Fallback 1/0 gives Success, while Spotlight 2/2 with Fallback 0/0 gives Failure
            // because 0 < 0 is false.
            return updaters.Any(updater => _storage.Get(updater, Statistic.Failures) < _storage.Get(updater, Statistic.Attempts)) ?
                WeeklyUpdateResult.Success :
                WeeklyUpdateResult.Failure;
        }
    }
}
