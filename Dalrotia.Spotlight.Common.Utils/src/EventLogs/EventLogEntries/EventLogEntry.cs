/*
 * Base wrapper that exposes an event record's id, UTC creation time and provider, and gives
 * subclasses access to property values by index.
 */
using System;
using System.Diagnostics.Eventing.Reader;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    // For provider information look at Windows Event Viewer: Windows Logs -> Application -> Filter: Event Sources
    public class EventLogEntry : IEventLogEntry
    {
        private EventRecord EventRecord { get; }

        public EventLogEntry(EventRecord eventRecord)
        {
            EventRecord = eventRecord;
        }

        public long? RecordId => EventRecord.RecordId;

        public DateTime? TimeCreatedUtc => EventRecord.TimeCreated?.ToUniversalTime();

        public string? ProviderName => EventRecord.ProviderName;

        /// <summary>
        /// Gives null when the value at the index is not a string, and an empty string when reading
        /// it throws, for example for an index past the end.
        /// </summary>
        protected string? GetProperty(int propertyIndex)
        {
            try
            {
                return EventRecord.Properties[propertyIndex].Value as string;
            }
            catch { return string.Empty; }
        }
    }
}
