using Dalrotia.Functional;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Interface.Ncp;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry
{
    /// <summary>
    /// A SessionHost is responsible for managing a sessionId
    /// for a certain message
    /// </summary>
    public interface IMessageSessionHost
    {
        /// <summary>
        /// Creates/Updates a session for a message and display context
        /// </summary>
        /// <param name="messageId">e.g. MessageId.DnpGui</param>
        /// <param name="displayContext">The display context</param>
        /// <returns>Created/Updated sessionId</returns>
        SessionId CreateOrUpdateSession(string messageId, DisplayContext displayContext);

        /// <summary>
        /// Gets a session 
        /// </summary>
        /// <param name="messageId">e.g. MessageId.DnpGui</param>
        /// <param name="displayContext">The display context</param>
        /// <returns>SessionId if present, nothing otherwise</returns>
        Maybe<SessionId> GetSessionId(string messageId, DisplayContext displayContext);

        /// <summary>
        /// Closes a session for a message id and display context
        /// </summary>
        /// <param name="messageId">e.g. MessageId.DnpGui</param>
        /// <param name="displayContext">The display context</param>
        void CloseSession(string messageId, DisplayContext displayContext);
    }
}
