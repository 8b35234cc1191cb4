namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Parsed application error event log entry
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries.IEventLogEntry" />
    public interface IApplicationErrorEventLogEntry : IEventLogEntry
    {
        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        string ApplicationVersion { get; }

        /// <summary>
        /// Gets the application path (including application name).
        /// </summary>
        /// <value>
        /// The application path.
        /// </value>
        string ApplicationPath { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <returns></returns>
        string GetErrorMessage();
    }
}
