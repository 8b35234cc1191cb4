/*
 * Identifies a message by its string Id. Equality and hashing use only the Id, so Owner and Type
 * are ignored. From caches one instance per record id in a process-wide concurrent dictionary.
 * CreateNew makes an uncached GUID-based id with empty owner and type.
 */
using System;
using System.Collections.Concurrent;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Ncp.Db;

namespace Dalrotia.Spotlight.UI.Common.Ncp.Data
{
    public sealed class MessageId : IEquatable<MessageId>
    {
        private static readonly ConcurrentDictionary<string, MessageId> Cache =
            new ConcurrentDictionary<string, MessageId>();

        private MessageId(string id, string owner, string type)
        {
            Id = Guard.NotNull(id, nameof(id));
            Owner = owner;
            Type = type;
        }

        public string Id { get; }
        public string Owner { get; }
        public string Type { get; }

        public static MessageId CreateNew()
        {
            return new MessageId(Guid.NewGuid().ToString(), string.Empty, string.Empty);
        }

        public static MessageId From(MCRecordData message)
        {
            // The first record seen for an id fixes Owner and Type; later records with the same id
            // get the cached instance unchanged.
            return Cache.GetOrAdd(message.MessageId,
                (_) => new MessageId(message.MessageId, message.MessageInboxOwner, message.MessageInboxType));
        }

        public bool Equals(MessageId other)
        {
            // A null other gives Id.Equals(null), which is false.
            return Id.Equals(other?.Id);
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as MessageId);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
