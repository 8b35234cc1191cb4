/*
 * Exposes a record's first property as the service identifier; unlike the application-error entry,
 * the constructor checks no Id.
 */
using System.Diagnostics.Eventing.Reader;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    public class ServiceStartTimeoutLogEntry : EventLogEntry, IServiceStartTimeoutLogEntry
    {
        private const int ServiceNameIndex = 0;

        public ServiceStartTimeoutLogEntry(EventRecord eventRecord)
            : base(eventRecord) { }

        public string? ServiceIdentifier => GetProperty(ServiceNameIndex);
    }
}
