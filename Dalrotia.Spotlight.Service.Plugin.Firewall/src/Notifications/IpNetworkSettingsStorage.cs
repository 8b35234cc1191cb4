/*
 * Persists IpNetworkSettings in the database collection "IpNetworkSettings", converting to a flat
 * DatabaseEntry on write and back on read. Maybe values are stored as nullable dates, so an absent
 * value is written as null and read back as None.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using LiteDB;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    [ExportEx(typeof(IIpNetworkSettingsStorage))]
    internal class IpNetworkSettingsStorage : IIpNetworkSettingsStorage
    {
        private const string DbCollectionName = "IpNetworkSettings";

        private readonly IDatabaseService _databaseService;

        public IpNetworkSettingsStorage(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public Maybe<IpNetworkSettings> Get(Guid networkId)
            => _databaseService.Find<DatabaseEntry>(DbCollectionName, entry => networkId == entry.NetworkId)
                               .FirstOrNone()
                               .Select(ToIpNetworkSettings);

        public void Upsert(IpNetworkSettings networkSettings)
            => _databaseService.UpdateOrInsert(DbCollectionName, ToDatabaseEntry(networkSettings));

        private static IpNetworkSettings ToIpNetworkSettings(DatabaseEntry entry)
            => new IpNetworkSettings(entry.NetworkId, entry.LastAttackDate.AsMaybe(), entry.HideNotificationUntil.AsMaybe());

        private static DatabaseEntry ToDatabaseEntry(IpNetworkSettings ipNetworkSettings)
            => new DatabaseEntry
            {
                NetworkId = ipNetworkSettings.NetworkId,
                LastAttackDate = ipNetworkSettings.LastAttackDate.MatchOrDefault(x => (DateTime?)x),
                HideNotificationUntil = ipNetworkSettings.HideNotificationUntil.MatchOrDefault(x => (DateTime?)x)
            };

        internal class DatabaseEntry
        {
            /// <summary>
            /// The network id is the document id, so each network has at most one entry.
            /// </summary>
            [BsonId]
            public Guid NetworkId { get; set; }

            public DateTime? LastAttackDate { get; set; }

            public DateTime? HideNotificationUntil { get; set; }
        }
    }
}
