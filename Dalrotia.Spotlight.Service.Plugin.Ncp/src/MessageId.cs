/*
 * Wraps a string message identifier in a value type that checks it through a guard when created,
 * and compares, hashes and prints as that string.
 */
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp
{
    public readonly struct MessageId
    {
        private readonly string _ncpMessageId;

        private MessageId(string ncpMessageId)
        {
            _ncpMessageId = ncpMessageId.NotNullOrWhitespace(nameof(ncpMessageId));
        }

        public static MessageId Create(string ncpMessageId)
        {
            return new MessageId(ncpMessageId);
        }

        public override bool Equals(object obj)
        {
            if (obj is MessageId id)
            {
                // The static object.Equals calls string's Equals, so the comparison is ordinal and
                // case-sensitive; a default instance, whose field is null, equals only another
                // default instance.
                return Equals(_ncpMessageId, id._ncpMessageId);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _ncpMessageId.GetHashCode();
        }

        public override string ToString() => _ncpMessageId;
    }
}
