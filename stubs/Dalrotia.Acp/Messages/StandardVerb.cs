// Replaces Dalrotia.Acp.Messages.StandardVerb of the maker's Dalrotia.Acp library: the verbs of ACP messages.
namespace Dalrotia.Acp.Messages
{
    public sealed class StandardVerb
    {
        public static readonly StandardVerb Get = new StandardVerb("GET");
        public static readonly StandardVerb Post = new StandardVerb("POST");
        public static readonly StandardVerb Put = new StandardVerb("PUT");
        public static readonly StandardVerb Patch = new StandardVerb("PATCH");
        public static readonly StandardVerb Delete = new StandardVerb("DELETE");
        public static readonly StandardVerb Subscribe = new StandardVerb("SUBSCRIBE");
        public static readonly StandardVerb Unsubscribe = new StandardVerb("UNSUBSCRIBE");

        private StandardVerb(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
