/*
 * Wraps a message identifier string in a value type whose equality, hash and text all come from
 * that string. Create is the only public way to build one, and the constructor rejects null or
 * whitespace through the guard.
 */
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Interface.Ncp
{
    public readonly struct MessageId
    {
        private readonly string _ncpMessageId;

        private MessageId(string ncpMessageId)
        {
            _ncpMessageId = Guard.NotNullOrWhitespace(ncpMessageId, nameof(ncpMessageId));
        }

        public static MessageId Create(string ncpMessageId)
        {
            return new MessageId(ncpMessageId);
        }

        public override bool Equals(object obj)
        {
            if (obj is MessageId other)
                return object.Equals(_ncpMessageId, other._ncpMessageId);
            return false;
        }

        public override int GetHashCode()
        {
            return _ncpMessageId.GetHashCode();
        }

        public override string ToString()
        {
            return _ncpMessageId;
        }
    }
}
