/*
 * Exposes a record's first property as description text; the constructor does not check the event
 * Id.
 */
using System.Diagnostics.Eventing.Reader;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    public class TextEventLogEntry : EventLogEntry, ITextEventLogEntry
    {
        private const int EventDataIndex = 0;

        public TextEventLogEntry(EventRecord eventRecord)
            : base(eventRecord) { }

        public string? Description => GetProperty(EventDataIndex);
    }
}
