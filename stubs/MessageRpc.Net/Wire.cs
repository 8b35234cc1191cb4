// Replaces MessageRpc.Net's message format: one JSON object a line (requests, answers, events), values written by Json.NET.
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

// The tests' service end (tests/EndpointProtection/Server.cs) speaks the same format.
[assembly: InternalsVisibleTo("Spotlight.Tests")]

namespace MessageRpc.Net
{
    internal static class Wire
    {
        public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            Converters = { new VersionConverter() }
        });

        public static JToken ToToken(object value)
        {
            return value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
        }

        /// <summary>Reads one line as a JSON object; dates stay strings until converted to their declared type.</summary>
        public static JObject Parse(string line)
        {
            using (var reader = new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        public static void Write(StreamWriter writer, JObject message)
        {
            lock (writer)
            {
                writer.WriteLine(message.ToString(Formatting.None));
                writer.Flush();
            }
        }
    }
}
