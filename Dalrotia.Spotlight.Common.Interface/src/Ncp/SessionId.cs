/*
 * Holds a session identifier as a data-contract class compared by its Id string; the constructor
 * rejects null or whitespace.
 */
namespace Dalrotia.Spotlight.Common.Interface.Ncp
{
    using Dalrotia.Common.Guards;
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class SessionId
    {
        public SessionId(string id)
        {
            Id = Guard.NotNullOrWhitespace(id, nameof(id));
        }

        [DataMember]
        public string Id { get; }

        public override bool Equals(object obj)
        {
            // Two separate instances with the same Id text are equal.
            return obj is SessionId other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
