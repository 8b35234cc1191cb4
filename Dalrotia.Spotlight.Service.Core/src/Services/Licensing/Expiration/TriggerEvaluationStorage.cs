/*
 * Stores trigger evaluations in the "LicenseTriggerEvaluations" database collection. It exposes
 * the latest entry, all entries, and insertion. Entries are copied field by field between the
 * immutable TriggerEvaluationEntry and the settable DatabaseEntry the database works with. The
 * same instance serves both the writable and the read-only storage contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    [ExportEx(typeof(ITriggerEvaluationStorage))]
    [ExportEx(typeof(IReadonlyTriggerEvaluationStorage))]
    public class TriggerEvaluationStorage : ITriggerEvaluationStorage, IReadonlyTriggerEvaluationStorage
    {
        private const string DbCollectionName = "LicenseTriggerEvaluations";

        public TriggerEvaluationStorage(
            IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        #region ITriggerEvaluationStorage

        /// <summary>
        /// Sorts by timestamp, newest first, and takes the head. The result is none when the
        /// collection is empty.
        /// </summary>
        public Maybe<TriggerEvaluationEntry> GetLast()
        {
            return _databaseService
                .GetCollection<DatabaseEntry>(DbCollectionName)
                .OrderByDescending(entry => entry.TimeStampUtc)
                .FirstOrNone()
                .Select(ConvertToHistoryEntry);
        }

        /// <summary>
        /// Returns every stored entry in the order the database yields them, with no sorting.
        /// </summary>
        public List<TriggerEvaluationEntry> GetAll()
        {
            return _databaseService
                .GetCollection<DatabaseEntry>(DbCollectionName)
                .Select(ConvertToHistoryEntry)
                .ToList();
        }

        #endregion

        #region ILicenseLifetimeEvaluationStorage

        /// <summary>
        /// Writes through the database service's update-or-insert call, under the same collection
        /// name the reads use.
        /// </summary>
        public void Add(
            TriggerEvaluationEntry entry)
        {
            _databaseService.UpdateOrInsert(
                DbCollectionName,
                ConvertToDatabaseEntry(entry));
        }

        #endregion

        #region classes

        /// <summary>
        /// Settable mirror of TriggerEvaluationEntry, used as the stored document type.
        /// </summary>
        public class DatabaseEntry
        {
            public DateTime TimeStampUtc { get; set; }
            public Trigger Trigger { get; set; }
            public LicenseInformation License { get; set; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Copies references only; the trigger and license objects are shared, not cloned.
        /// </summary>
        public static DatabaseEntry ConvertToDatabaseEntry(
            TriggerEvaluationEntry entry)
        {
            return new DatabaseEntry
            {
                TimeStampUtc = entry.TimeStampUtc,
                Trigger = entry.Trigger,
                License = entry.License
            };
        }

        /// <summary>
        /// Inverse of ConvertToDatabaseEntry, copying the same three fields.
        /// </summary>
        public static TriggerEvaluationEntry ConvertToHistoryEntry(
            DatabaseEntry dbEntry)
        {
            return new TriggerEvaluationEntry(
                dbEntry.TimeStampUtc,
                dbEntry.Trigger,
                dbEntry.License);
        }

        #endregion

        #region fields

        private readonly IDatabaseService _databaseService;

        #endregion
    }
}
