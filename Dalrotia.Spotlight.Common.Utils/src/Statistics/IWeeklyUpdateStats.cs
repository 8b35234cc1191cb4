using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    // Tracks values that must reset weekly on a first attempt per week basis
    public interface IWeeklyUpdateStats
    {
        Maybe<WeeklyUpdateResult> GetUpdateResult();
        bool IsSameUpdateVersion();
        /// <summary>
        /// Starts and ends are tracked per updater type, so each TrackAttemptStart should be
        /// matched by a TrackAttemptEnd for the same type.
        /// </summary>
        void TrackAttemptStart(UpdaterType updaterType);
        void TrackAttemptEnd(UpdaterType updaterType, bool attemptSucceeded);
        void SetVersions(string oldVersion, string newVersion);
        Dictionary<string, object> ToTelemetryParameters();
        void Reset(bool rememberUpdateVersion);
    }
}
