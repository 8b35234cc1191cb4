using System;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Identifies a single event log entry
    /// </summary>
    public interface IEventIdentifier : IEquatable<IEventIdentifier>
    {
        /// <summary>
        /// Gets the time stamp of the event in Utc.
        /// </summary>
        /// <value>
        /// The UTC time stamp.
        /// </value>
        DateTime? TimestampUtc { get; }

        /// <summary>
        /// Gets the record identifier.
        /// </summary>
        /// <value>
        /// The record identifier.
        /// </value>
        long? RecordId { get; }
    }
}
