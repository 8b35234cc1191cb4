using System;
using Newtonsoft.Json;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Paths from the service may carry the Win32 long-path prefix (\\?\ or \\?\UNC\); they are
    /// read without it, so callers get plain paths. Paths are written as they are.
    /// </summary>
    public class LongPathPrefixConverter : JsonConverter
    {
        private const string Prefix = @"\\?\";
        private const string UncPrefix = @"\\?\UNC\";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var path = reader.Value as string;
            if (path == null)
            {
                return null;
            }

            if (path.StartsWith(UncPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return @"\\" + path.Substring(UncPrefix.Length);
            }

            return path.StartsWith(Prefix) ? path.Substring(Prefix.Length) : path;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
