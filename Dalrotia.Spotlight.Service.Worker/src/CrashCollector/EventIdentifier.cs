/*
 * Immutable identity of an event-log entry, made from a UTC timestamp and a record id, either of
 * which may be null. Equality compares both values against any IEventIdentifier implementation,
 * and the hash is built from the same pair, so identifiers that are equal also hash alike.
 * CanCreate lets callers check that both values are present, because the constructor itself
 * accepts nulls.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    internal class EventIdentifier : IEventIdentifier, IEquatable<IEventIdentifier>
    {
        public EventIdentifier(DateTime? timestamp, long? recordId)
        {
            TimestampUtc = timestamp;
            RecordId = recordId;
        }

        public DateTime? TimestampUtc { get; }

        public long? RecordId { get; }

        public static bool CanCreate(DateTime? timestamp, long? recordId)
        {
            return timestamp.HasValue && recordId.HasValue;
        }

        public override int GetHashCode()
        {
            // The tuple hash combines both nullable fields, so null fields also produce a
            // consistent hash.
            return (TimestampUtc, RecordId).GetHashCode();
        }

        public bool Equals(IEventIdentifier other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Nullable equality treats two nulls as equal, so (null, 5) equals (null, 5) but does
            // not equal (t, 5) for any timestamp t.
            return TimestampUtc == other.TimestampUtc && 
                   RecordId == other.RecordId;
        }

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

            // This path accepts any IEventIdentifier implementation, not just EventIdentifier.
            return obj is IEventIdentifier identifier && Equals(identifier);
        }
    }
}
