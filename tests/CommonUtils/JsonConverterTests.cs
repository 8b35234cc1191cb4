using System;
using Dalrotia.Acp.Common;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Common.Utils;
using JsonConverter = Dalrotia.Common.Utils.Serialization.JsonConverter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    public class JsonConverterTests
    {
        private readonly JsonConverter _converter = new JsonConverter();

        [Fact]
        public void ResourceWithWrappedJsonRoundTripsAsEmbeddedObjects()
        {
            var resource = new Resource<AppEvent>
            {
                Type = "app-events",
                Id = "42",
                Attributes = new AppEvent { EventType = "FeatureUsed", Parameters = new JsonObjectWrapper("{\"source\":\"user\",\"count\":3}") },
                Meta = new JsonObjectWrapper("{\"token\":\"abc\"}")
            };

            var json = _converter.SerializeObject(resource);
            var parsed = JObject.Parse(json);

            // The wrapped JSON is written as objects, not as strings, and null members are left out.
            Assert.Equal("abc", (string)parsed["meta"]["token"]);
            Assert.Equal(3, (int)parsed["attributes"]["parameters"]["count"]);
            Assert.Null(parsed["relationships"]);
            Assert.Null(parsed["attributes"]["name"]);

            var back = _converter.Deserialize<Resource<AppEvent>>(json);
            Assert.Equal("FeatureUsed", back.Attributes.EventType);
            Assert.Equal("abc", (string)JObject.Parse(back.Meta.Data)["token"]);
            Assert.Equal("user", (string)JObject.Parse(back.Attributes.Parameters.Data)["source"]);
        }

        [Fact]
        public void WrappedValueThatIsNotAnObjectIsRejected()
        {
            Assert.ThrowsAny<JsonException>(() => _converter.Deserialize<Resource<AppEvent>>("{\"meta\":\"not an object\"}"));
        }

        [Fact]
        public void Base64UrlWithoutPaddingDecodes()
        {
            var converter = new Base64Converter();

            // "a?b>" is "YT9iPg==" in standard Base64 and "YT9iPg" in URL-safe Base64 without padding;
            // "??>" gives "Pz8-" with the URL-safe '-' in place of '+'.
            Assert.Equal("a?b>", converter.FromBase64Url("YT9iPg"));
            Assert.Equal("??>", converter.FromBase64Url("Pz8-"));
        }
    }
}
