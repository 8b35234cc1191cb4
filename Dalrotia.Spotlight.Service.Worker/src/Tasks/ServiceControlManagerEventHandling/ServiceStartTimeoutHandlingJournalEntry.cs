/*
 * Holds one journaled start-timeout handling: the event record ID, the mapped service name and the
 * UTC handling time. Equality is by value over all three fields.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.Tasks.ServiceControlManagerEventHandling
{
    public class ServiceStartTimeoutHandlingJournalEntry
    {
        public long RecordId { get; set; }

        public string ServiceName { get; set; }

        public DateTime HandledUtc { get; set; }

        /// <summary>
        /// A missing record ID is stored as 0 through GetValueOrDefault.
        /// </summary>
        public static ServiceStartTimeoutHandlingJournalEntry Create(IEventLogEntry eventLogEntry, DateTime handledUtc, string serviceName) =>
            new ServiceStartTimeoutHandlingJournalEntry
            {
                RecordId = eventLogEntry.RecordId.GetValueOrDefault(),
                ServiceName = serviceName,
                HandledUtc = handledUtc
            };

        public override bool Equals(object obj) =>
            obj is ServiceStartTimeoutHandlingJournalEntry entry
            && RecordId == entry.RecordId
            && ServiceName == entry.ServiceName
            && HandledUtc == entry.HandledUtc;

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal entries get equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode() => (RecordId, ServiceName, HandledUtc).GetHashCode();
    }
}
