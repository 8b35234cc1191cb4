/*
 * Persists the identifiers of event-log entries already seen by the crash collector in one named
 * worker-database collection, and reads them back. Identifiers are stored as DTOs holding only
 * nullable longs: the timestamp goes through DateTime.ToBinary on the way in and FromBinary on the
 * way out, and a null timestamp or record id stays null in both directions. IsInitialized checks
 * only whether the collection exists in the database, not whether it holds any entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(IEventHistory))]
    internal class EventHistory : IEventHistory
    {
        /// <summary>
        /// Writing, reading and the existence check all use this one name, so renaming it leaves
        /// previously stored history unreachable.
        /// </summary>
        private const string EventIdentifierCollectionName = "CrashCollector_EventIdentifierHistory";

        private readonly IWorkerDatabase _database;

        public EventHistory(IWorkerDatabase database)
        {
            _database = database;
        }

        public bool AddRange(IReadOnlyCollection<IEventIdentifier> identifiers)
        {
            // Select is lazy, so the DTOs are built only while the database enumerates the
            // sequence.
            var identifierDtos = identifiers.Select(ToDto);
            // The database's update-or-insert result is returned unchanged to the caller.
            var updated = _database.UpdateOrInsertList(EventIdentifierCollectionName, identifierDtos);

            return updated;
        }

        public IReadOnlyCollection<IEventIdentifier> GetAll()
        {
            var identifierDtos = _database.GetCollection<EventIdentifierDto>(EventIdentifierCollectionName);

            var eventIdentifiers = identifierDtos.Select(ToDomain).ToArray();

            return eventIdentifiers;
        }

        public bool IsInitialized()
        {
            var collectionNames = _database.GetCollectionNames();

            // Ordinal comparison is case-sensitive, so a collection whose name differs only in
            // case is not counted.
            var result = collectionNames.Contains(EventIdentifierCollectionName, StringComparer.Ordinal);

            return result;
        }

        private static EventIdentifierDto ToDto(IEventIdentifier identifier)
        {
            var dto = new EventIdentifierDto
                      {
                          TimestampUtc = identifier.TimestampUtc?.ToBinary(),
                          RecordId = identifier.RecordId
                      };
            return dto;
        }

        private static IEventIdentifier ToDomain(EventIdentifierDto dto)
        {
            var identifier = new EventIdentifier(FromBinary(dto.TimestampUtc), dto.RecordId);
            return identifier;
        }

        /// <summary>
        /// Maps a missing stored value back to a null timestamp instead of calling
        /// DateTime.FromBinary on it.
        /// </summary>
        private static DateTime? FromBinary(long? timestamp)
        {
            if (!timestamp.HasValue)
            {
                return null;
            }

            return DateTime.FromBinary(timestamp.Value);
        }

        internal class EventIdentifierDto
        {
            public long? TimestampUtc { get; set; }

            public long? RecordId { get; set; }
        }
    }
}
