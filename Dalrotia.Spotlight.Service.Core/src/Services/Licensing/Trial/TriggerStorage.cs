/*
 * Persists trigger records in the "TrialLicenseTriggers" database collection. It maps the
 * immutable TriggerStorageEntry to DatabaseEntry, which has settable properties, and maps it back
 * on read. Add writes one converted record. GetAll reads the whole collection and converts each
 * record back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    [ExportEx(typeof(ITriggerStorage))]
    public class TriggerStorage : ITriggerStorage
    {
        private readonly IDatabaseService _databaseService;
        /// <summary>
        /// Reads and writes share this name, so changing it leaves records already stored under the
        /// old name unread.
        /// </summary>
        private const string DbCollectionName = "TrialLicenseTriggers";

        public TriggerStorage(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public void Add(TriggerStorageEntry entry)
        {
            _databaseService.UpdateOrInsert(DbCollectionName, ConvertToDatabaseEntry(entry));
        }

        public List<TriggerStorageEntry> GetAll()
        {
            // The whole collection is materialized on each call, and LicenseNotificationProvider
            // calls this on every run.
            return _databaseService.GetCollection<DatabaseEntry>(DbCollectionName).Select(ConvertToHistoryEntry).ToList();
        }

        /// <summary>
        /// Mirrors TriggerStorageEntry with settable properties, and the two converters below copy
        /// the same three fields in each direction, so a field added on one side must be added to
        /// both converters.
        /// </summary>
        public class DatabaseEntry
        {
            public DateTime TimeStampUtc { get; set; }

            public Trigger Trigger { get; set; }

            public LicenseInformation License { get; set; }
        }

        public static DatabaseEntry ConvertToDatabaseEntry(TriggerStorageEntry entry)
        {
            return new DatabaseEntry
            {
                TimeStampUtc = entry.TimeStampUtc,
                Trigger = entry.Trigger,
                License = entry.License
            };
        }

        public static TriggerStorageEntry ConvertToHistoryEntry(DatabaseEntry dbEntry)
        {
            return new TriggerStorageEntry(dbEntry.TimeStampUtc, dbEntry.Trigger, dbEntry.License);
        }
    }
}
