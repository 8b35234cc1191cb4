using Dalrotia.Common.Utils;
using Xunit;

namespace Spotlight.Tests.CommonUtils
{
    public class JsonConverterTests
    {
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
