/*
 * Immutable key/value pair with ordinal, case-sensitive equality on both strings and a readable
 * form such as "lang = en".
 */
namespace Dalrotia.Spotlight.Common.Interface.Staging
{
    public class UrlParameter
    {
        public UrlParameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }

        public override bool Equals(object obj)
        {
            if (obj is UrlParameter parameter) return Key == parameter.Key && Value == parameter.Value;

            return false;
        }

        public override int GetHashCode() => (Key, Value).GetHashCode();

        public override string ToString() => $"{Key} = {Value}";
    }
}
