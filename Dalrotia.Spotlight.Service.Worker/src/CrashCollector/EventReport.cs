/*
 * Immutable report of one collected event-log entry: its identifier, provider, message,
 * application name and version, and event type. Identity rests on Id alone. Hashing and both
 * Equals overloads ignore every other field, so two reports with the same Id but different
 * messages are equal.
 */
using System;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal class EventReport : IEventReport, IEquatable<IEventReport>
    {
        public EventReport(IEventIdentifier id, string providerName, string message, string applicationName, string version, EventType eventType)
        {
            // Id must be present because hashing and equality dereference it. The other fields may
            // be null.
            Id = Guard.NotNull(id, nameof(id));
            ProviderName = providerName;
            Message = message;
            ApplicationName = applicationName;
            ApplicationVersion = version;
            EventType = eventType;
        }

        public IEventIdentifier Id { get; }

        public string Message { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }

        public EventType EventType { get; }

        public string ProviderName { get; }
        
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The object overload matches only EventReport instances, while Equals(IEventReport)
            // accepts any implementation.
            return obj is EventReport eventReport && Equals(eventReport);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public bool Equals(IEventReport other)
        {
            // Defers to the identifier's own equality, which compares timestamp and record id.
            return other != null && Id.Equals(other.Id);
        }
    }
}
