/*
 * Keeps one session id per pair of message id and display context in a thread-safe dictionary, so
 * that show, close and click telemetry for the same message display can share one id. A new show
 * replaces any earlier id for the pair. A lookup returns none when no session is open. Closing
 * removes the pair.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry
{
    using System;
    using System.Collections.Concurrent;
    using Dalrotia.Functional;
    using Dalrotia.Oxygen.Ncp;
    using Dalrotia.Spotlight.Common.Interface.Ncp;
    using global::DryIocAttributes;
    using Guard = Dalrotia.Common.Guards.Guard;

    [ExportEx(typeof(IMessageSessionHost), IfAlreadyExported.AppendNotKeyed)]
    internal class MessageSessionHost : IMessageSessionHost
    {
        /// <summary>
        /// Keyed by the value tuple, so the same message shown in two display contexts has two
        /// separate sessions.
        /// </summary>
        private readonly ConcurrentDictionary<(string,DisplayContext), SessionId> _storage = new ConcurrentDictionary<(string, DisplayContext), SessionId>();

        public SessionId CreateOrUpdateSession(string messageId, DisplayContext displayContext)
        {
            Guard.NotNullOrWhitespace(messageId, nameof(messageId));
            var sessionId = new SessionId(Guid.NewGuid().ToString("N"));
            return _storage.AddOrUpdate((messageId, displayContext), sessionId, (key, existing) => sessionId);
        }

        public Maybe<SessionId> GetSessionId(string messageId, DisplayContext displayContext)
        {
            Guard.NotNullOrWhitespace(messageId, nameof(messageId));
            
            return _storage.TryGetValue((messageId, displayContext), out var sessionId)
                ? sessionId
                : (Maybe<SessionId>)Maybe.None;
        }

        public void CloseSession(string messageId, DisplayContext displayContext)
        {
            _storage.TryRemove((messageId, displayContext), out _);
        }
    }
}
