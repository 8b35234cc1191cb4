using System;

namespace Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries
{
    /// <summary>
    /// Event log entry report
    /// </summary>
    public interface IEventReport : IEquatable<IEventReport>
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        IEventIdentifier Id { get; }

        /// <summary>
        /// Gets the event message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        string Message { get; }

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
        /// Gets the type of the event.
        /// </summary>
        /// <value>
        /// The type of the event.
        /// </value>
        EventType EventType { get; }

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        /// <value>
        /// The name of the provider.
        /// </value>
        string ProviderName { get; }
    }
}
