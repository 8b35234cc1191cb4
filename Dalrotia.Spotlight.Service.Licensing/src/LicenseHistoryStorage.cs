/*
 * Persists license entries in the "Licenses" database collection and reads back the newest entry
 * of a given license type. Entries are copied into the nested DatabaseEntry shape before they are
 * stored, and they are turned back into LicenseEntry objects on read.
 */
using System;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicenseHistoryStorage))]
    [ExportEx(typeof(IReadonlyLicenseHistoryStorage))]
    internal sealed class LicenseHistoryStorage : ILicenseHistoryStorage, IReadonlyLicenseHistoryStorage
    {
        private const string DbCollectionName = "Licenses";
        private readonly IDatabaseService _databaseService;

        public LicenseHistoryStorage(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public void Add(LicenseEntry entry)
        {
            _databaseService.UpdateOrInsert(DbCollectionName, ConvertToDatabaseEntry(entry));
        }

        public Maybe<LicenseEntry> GetLastLicense(LicenseType type)
        {
            // Matches are sorted newest first by time stamp, so FirstOrNone yields the latest one.
            // It returns an empty Maybe when no stored entry has that type.
            return _databaseService.Find<DatabaseEntry>(DbCollectionName, entry => entry.License.Type == type)
                .OrderByDescending(x => x.TimeStampUtc)
                .Select(x => new LicenseEntry(x.TimeStampUtc, x.License))
                .FirstOrNone();
        }

        private static DatabaseEntry ConvertToDatabaseEntry(LicenseEntry entry)
        {
            return new DatabaseEntry
            {
                TimeStampUtc = entry.TimeStampUtc,
                License = entry.License
            };
        }

        /// <summary>
        /// A mutable shape with public setters, used for the stored records.
        /// </summary>
        internal class DatabaseEntry
        {
            public DateTime TimeStampUtc { get; set; }

            public LicenseInformation License { get; set; }
        }
    }
}
