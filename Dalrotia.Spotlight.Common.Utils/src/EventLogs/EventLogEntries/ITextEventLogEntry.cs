namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Plain text events
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries.IEventLogEntry" />
    public interface ITextEventLogEntry : IEventLogEntry
    {
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; }
    }
}
