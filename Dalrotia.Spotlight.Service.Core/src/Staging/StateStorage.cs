/*
 * Keeps the history of active stages in one database collection. Each Persist hands UpdateOrInsert
 * an entry stamped with the injected clock's UTC time, holding the stage name and its pause
 * reasons mapped to a storage enum. Reads scan the collection: the newest entry gives the last
 * stage name, all entries of a stage give its pause reasons, and the oldest gives its first
 * occurrence. Clear replaces the collection with an empty one, after which reads return none or an
 * empty set.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    [ExportEx(typeof(IStateStorage), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IStateStorageCleanup), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IStoredStageInfoProvider), IfAlreadyExported.AppendNotKeyed)]
    internal class StateStorage : IStateStorage, IStateStorageCleanup, IStoredStageInfoProvider
    {
        public class DatabaseEntry
        {
            /// <summary>
            /// Storage form of pause reasons. Its WasabiCampaign member is never produced when
            /// writing, and it is read back as MarketingCampaign.
            /// </summary>
            public enum DatabasePauseReason
            {
                Unknown,
                UnknownLicense,
                WasabiCampaign,
                NoActiveWindowsUser,
                TrialLicense,
                RebootPending,
                MarketingCampaign,
                CascadingIpmsDisabled,
            }

            /// <summary>
            /// A stored value outside the listed members throws ArgumentOutOfRangeException, which
            /// surfaces from any read that converts reasons.
            /// </summary>
            public static PauseReason Convert(DatabasePauseReason pauseReason)
            {
                switch (pauseReason)
                {
                    case DatabasePauseReason.Unknown:
                        return PauseReason.Unknown;

                    case DatabasePauseReason.UnknownLicense:
                        return PauseReason.UnknownLicense;

                    case DatabasePauseReason.WasabiCampaign:
                        return PauseReason.MarketingCampaign;

                    case DatabasePauseReason.NoActiveWindowsUser:
                        return PauseReason.NoActiveWindowsUser;

                    case DatabasePauseReason.TrialLicense:
                        return PauseReason.TrialLicense;

                    case DatabasePauseReason.RebootPending:
                        return PauseReason.RebootPending;

                    case DatabasePauseReason.MarketingCampaign:
                        return PauseReason.MarketingCampaign;

                    case DatabasePauseReason.CascadingIpmsDisabled:
                        return PauseReason.CascadingIpmsDisabled;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(pauseReason), pauseReason, null);
                }
            }

            /// <summary>
            /// Maps each reason back one to one. A PauseReason outside these seven cases throws, so
            /// Persist fails for that state.
            /// </summary>
            public static DatabasePauseReason Convert(PauseReason pauseReason)
            {
                switch (pauseReason)
                {
                    case PauseReason.Unknown:
                        return DatabasePauseReason.Unknown;

                    case PauseReason.UnknownLicense:
                        return DatabasePauseReason.UnknownLicense;

                    case PauseReason.MarketingCampaign:
                        return DatabasePauseReason.MarketingCampaign;

                    case PauseReason.NoActiveWindowsUser:
                        return DatabasePauseReason.NoActiveWindowsUser;

                    case PauseReason.TrialLicense:
                        return DatabasePauseReason.TrialLicense;

                    case PauseReason.RebootPending:
                        return DatabasePauseReason.RebootPending;

                    case PauseReason.CascadingIpmsDisabled:
                        return DatabasePauseReason.CascadingIpmsDisabled;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(pauseReason), pauseReason, null);
                }
            }

            public DateTime TimeStampUtc { get; set; }
            public string StageName { get; set; }
            public DatabasePauseReason[] PauseReasons { get; set; }
        }

        /// <summary>
        /// Every read, write and Clear below works on this same collection.
        /// </summary>
        private const string DbCollectionName = "CascadingMessagesStates";

        private readonly IDatabaseService _databaseService;
        private readonly IClock _clock;

        public StateStorage(IDatabaseService databaseService, IClock clock)
        {
            _databaseService = databaseService;
            _clock = clock;
        }

        public void Persist(string stageName, State state)
        {
            _databaseService.UpdateOrInsert(DbCollectionName, ConvertToDatabaseEntry(stageName, state));
        }

        public Maybe<string> GetLastStageName()
        {
            Maybe<DatabaseEntry> nominee = _databaseService
                .GetCollection<DatabaseEntry>(DbCollectionName)
                .OrderByDescending(dbEntry => dbEntry.TimeStampUtc)
                .FirstOrNone();
            return nominee.Select(stage => stage.StageName);
        }

        public IEnumerable<PauseReason> GetPauseReasons(string stageName)
        {
            // The HashSet merges reasons from every entry of the stage into distinct values, so
            // the set's order is not tied to the timestamp sort. Entries whose reasons array is
            // null are skipped.
            return new HashSet<PauseReason>(_databaseService.GetCollection<DatabaseEntry>(DbCollectionName)
                .Where(stage => stage.StageName == stageName)
                .OrderByDescending(stage => stage.TimeStampUtc)
                .Where(stage => stage.PauseReasons != null)
                .SelectMany(stage => stage.PauseReasons.Select(DatabaseEntry.Convert)));
        }

        public Maybe<DateTime> GetFirstOccurrence(string stageName)
        {
            // Returns the earliest timestamp stored under the name, or none when the stage was
            // never persisted. The engine passes this value to the flow-reset check.
            return _databaseService
                .GetCollection<DatabaseEntry>(DbCollectionName)
                .Where(stage => stage.StageName == stageName)
                .OrderBy(stage => stage.TimeStampUtc)
                .Select(stage => stage.TimeStampUtc)
                .FirstOrNone();
        }

        public void Clear()
        {
            _databaseService.CreateOrRewriteCollection<DatabaseEntry>(DbCollectionName, Enumerable.Empty<DatabaseEntry>());
        }

        private DatabaseEntry ConvertToDatabaseEntry(string stageName, State state)
        {
            // States without pause reasons, such as Running or Completing, and a null state get an
            // empty array, so PauseReasons is never null on entries written here.
            var pauseReasons = (state as State.IInterruptedFlow)?.PauseReasons?.ToArray() ?? Array.Empty<PauseReason>();
            return new DatabaseEntry
            {
                TimeStampUtc = _clock.UtcNow,
                StageName = stageName,
                PauseReasons = pauseReasons.Select(DatabaseEntry.Convert).ToArray()
            };
        }
    }
}
