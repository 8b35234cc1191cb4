/*
 * Runs an event log query and wraps each returned record in an entry object whose type is chosen
 * by event Id. Records are read one at a time until the reader returns null or a read throws. A
 * record that fails to read therefore ends the list early rather than failing the whole call.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.Eventing.Reader;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs
{
    [Export(typeof(IEventLogEnumerator))]
    public class EventLogEnumerator : IEventLogEnumerator
    {
        public IList<IEventLogEntry> GetEvents(EventLogQuery eventLogQuery)
        {
            var eventLogEntries = new List<IEventLogEntry>();

            // The reader is disposed when GetEvents returns, after every record has been wrapped.
            using var eventLogReader = new EventLogReader(eventLogQuery);

            var eventRecord = ReadEventSafe(eventLogReader);
            while (eventRecord != null)
            {
                eventLogEntries.Add(ToEventLogEntry(eventRecord));
                eventRecord = ReadEventSafe(eventLogReader);
            }

            return eventLogEntries;
        }

        private static IEventLogEntry ToEventLogEntry(EventRecord record)
        {
            // Ids 0, 1000 and 7000 get typed wrappers; any other Id falls back to the plain base
            // entry, so no record is dropped here.
            return record.Id switch
            {
                0 => new TextEventLogEntry(record),
                1000 => new ApplicationErrorEventLogEntry(record),
                7000 => new ServiceStartTimeoutLogEntry(record),
                _ => new EventLogEntry(record)
            };
        }

        private static EventRecord? ReadEventSafe(EventLogReader eventLogReader)
        {
            try
            {
                return eventLogReader.ReadEvent();
            }
            catch  
            { 
                // Corrupted event log records would break the event enumeration
                // Reading stops at the first one instead
                // https://learn.microsoft.com/en-us/windows/win32/wes/reading-events-by-using-the-read-api
                return null;
            }
        }
    }
}
