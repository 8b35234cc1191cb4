namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Parsed service start timeout event log entry
    /// </summary>
    public interface IServiceStartTimeoutLogEntry : IEventLogEntry
    {
        /// <summary>
        /// Gets the service identifier.
        /// </summary>
        /// <value>
        /// The service identifier.
        /// </value>
        string ServiceIdentifier { get; }
    }
}
