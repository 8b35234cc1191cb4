namespace Dalrotia.Spotlight.Common.Utils.Logging.Sensitive
{
    /// <summary>
    /// Special logger interface for logging message that contain PII.
    /// Must be used with a <see cref="IDelicateLoggerFactory"/>.
    /// </summary>
    public interface IDelicateLogger
    {
        /// <summary>
        /// Logs a message in debug level.
        /// </summary>
        /// <param name="message">A non-static message. In production, only this type of message will be logged.</param>
        void Debug(string message);

        /// <summary>
        /// Logs a message in debug level.
        /// Since messages can contain PII values while the message template is considered non-sensitive
        /// it no longer makes sense to use logging with template.
        /// </summary>
        /// <param name="messageTemplate">A template, semi-static message (must contain no values to be logged).</param>
        /// <param name="propertyValues">Values parameters that are expected to appear in the template.</param>
        void Debug(string messageTemplate, params string[] propertyValues);

        /// <summary>
        /// Logs a message in information level.
        /// </summary>
        /// <param name="message">A non-static message. In production, only this type of message will be logged.</param>
        void Information(string message);

        /// <summary>
        /// Logs a message in information level.
        /// Since messages can contain PII values while the message template is considered non-sensitive
        /// it no longer makes sense to use logging with template.
        /// </summary>
        /// <param name="messageTemplate">A template, semi-static message (must contain no values to be logged).</param>
        /// <param name="propertyValues">Values parameters that are expected to appear in the template.</param>
        void Information(string messageTemplate, params string[] propertyValues);

        /// <summary>
        /// Logs a message in warning level.
        /// </summary>
        /// <param name="message">A non-static message. In production, only this type of message will be logged.</param>
        void Warning(string message);

        /// <summary>
        /// Logs a message in error level.
        /// </summary>
        /// <param name="message">A non-static message. In production, only this type of message will be logged.</param>
        void Error(string message);

        /// <summary>
        /// Logs a message in error level along with its <paramref name="ex"/> .
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="message">A non-static message. In production, only this type of message will be logged.</param>
        void Error(System.Exception ex, string message);
    }
}
