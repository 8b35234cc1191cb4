using System;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Base for all event log entry data structures
    /// </summary>
    public interface IEventLogEntry
    {
        /// <summary>
        /// Gets the record identifier, so we have a order sequence defined.
        /// </summary>
        /// <value>
        /// The record identifier.
        /// </value>
        long? RecordId { get; }

        /// <summary>
        /// Gets the time this event was created in Utc.
        /// </summary>
        /// <value>
        /// The UTC time created.
        /// </value>
        DateTime? TimeCreatedUtc { get; }

        /// <summary>
        /// Gets the name of the provider generating these events.
        /// </summary>
        /// <value>
        /// The name of the provider.
        /// </value>
        string ProviderName { get; }
    }
}
