/*
 * Text framing for pipe messages. Each message is one string made of a type prefix and id, '#',
 * "len=" followed by the UTF-8 byte count of the value, '#', and then the value. Create assigns a
 * new id from a counter shared across the process. The overload that takes a message reuses that
 * message's id and type, so the peer can match the reply. ToString builds the wire form and
 * TryParse reverses it, checking the declared length. The prefix "cmd-" marks a command, "evt-" an
 * event, and a bare "0" a handshake.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging
{
    internal class SerializedMessage
    {
        private const string CommandPrefix = "cmd-";
        private const string EventPrefix = "evt-";

        private const string ContentLengthPrefix = "len=";

        /// <summary>
        /// Seeded with the process id and incremented atomically, so in process 4200 the first id
        /// is "4201" and ids stay unique across threads.
        /// </summary>
        private static long _packetId = Process.GetCurrentProcess().Id;

        private SerializedMessage(string id, string value, MessageType type)
        {
            Id = id;
            Value = value;
            Type = type;
        }

        public string Id { get; }
        public string Value { get; }
        public MessageType Type { get; }

        public bool IsEmpty => string.IsNullOrEmpty(Value);

        public static SerializedMessage Create(string message, MessageType messageType)
        {
            var uniqueId = CreateUniqueId(messageType);
            return new SerializedMessage(uniqueId, message, messageType);
        }

        /// <summary>
        /// Keeps the original id and type so the reply matches the waiting request.
        /// </summary>
        public static SerializedMessage Create(SerializedMessage message, string responsePayload)
        {
            return new SerializedMessage(message.Id, responsePayload, message.Type);
        }

        public static Result<SerializedMessage, ParseError> TryParse(string rawMessage)
        {
            if (string.IsNullOrEmpty(rawMessage))
            {
                return ParseError.MessageIsEmpty;
            }

            // Splits into at most three parts so the value may itself contain '#'. For example,
            // "cmd-7#len=3#a#b" gives the value "a#b".
            var splitMessage = rawMessage.Split(new[] {'#'}, 3);
            if (splitMessage.Length < 3)
            {
                return ParseError.InvalidFormat;
            }

            var (rawId, contentLength, contents, _) = splitMessage;
            // The "len=" prefix is matched ignoring case, and the text after it must parse as an
            // int.
            if (!contentLength.StartsWith(ContentLengthPrefix, StringComparison.OrdinalIgnoreCase)
                || !int.TryParse(contentLength.Substring(ContentLengthPrefix.Length), out var payloadLength))
            {
                return ParseError.InvalidFormat;
            }

            // Compares bytes, not characters. "é" counts as 2, so "evt-9#len=2#é" parses, while
            // the same message with "len=1" gives ContentLengthMismatch.
            if (GetLength(contents) != payloadLength)
            {
                return Result<SerializedMessage, ParseError>.Error(ParseError.ContentLengthMismatch);
            }

            return new SerializedMessage(ExtractId(rawId), contents, GetMessageType(rawId));
        }

        public override string ToString()
        {
            return $"{GetIdPrefix(Type)}{Id}#{ContentLengthPrefix}{GetLength(Value)}#{Value}";
        }

        private static string CreateUniqueId(MessageType messageType = MessageType.Unknown)
        {
            // A handshake always gets id "0" and no prefix, so on the wire it begins "0#len=" and
            // does not advance the counter.
            return messageType == MessageType.Handshake
                       ? "0"
                       : Interlocked.Increment(ref _packetId).ToString();
        }

        /// <summary>
        /// Removes a known prefix. An id without one, such as "0", is returned unchanged.
        /// </summary>
        private static string ExtractId(string prefixedId)
        {
            if (string.IsNullOrEmpty(prefixedId))
            {
                return prefixedId;
            }

            if (prefixedId.StartsWith(CommandPrefix))
            {
                return prefixedId.Substring(CommandPrefix.Length);
            }
            if (prefixedId.StartsWith(EventPrefix))
            {
                return prefixedId.Substring(EventPrefix.Length);
            }
            return prefixedId;
        }

        private static string GetIdPrefix(MessageType messageType)
            => messageType switch
               {
                   MessageType.Event => EventPrefix,
                   MessageType.Command => CommandPrefix,
                   _ => string.Empty,
               };

        private static int GetLength(string str) => Encoding.UTF8.GetByteCount(str);

        /// <summary>
        /// Reads the type from the prefixed id. Only an exact "0" is a handshake, and any other id
        /// without a known prefix is Unknown.
        /// </summary>
        private static MessageType GetMessageType(string id)
        {
            if (id == "0")
            {
                return MessageType.Handshake;
            }
            if (id.StartsWith(CommandPrefix))
            {
                return MessageType.Command;
            }
            if (id.StartsWith(EventPrefix))
            {
                return MessageType.Event;
            }
            return MessageType.Unknown;
        }
    }
}
