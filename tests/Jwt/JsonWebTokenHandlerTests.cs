using System;
using System.Security.Authentication;
using System.Text;
using Dalrotia.Common.Crypto;
using Dalrotia.Common.JWT;
using Dalrotia.Common.Utils;
using JsonConverter = Dalrotia.Common.Utils.Serialization.JsonConverter;
using Newtonsoft.Json;
using Xunit;

namespace Spotlight.Tests.Jwt
{
    public class JsonWebTokenHandlerTests
    {
        /// <summary>A self-signed certificate (CN=Spotlight Test Signer) that no pin or trusted root knows.</summary>
        private const string UntrustedCertificate = "MIIDIzCCAgugAwIBAgIUYH72RaD4bjHAA//aIEPZwfZ4OEEwDQYJKoZIhvcNAQELBQAwIDEeMBwGA1UEAwwVU3BvdGxpZ2h0IFRlc3QgU2lnbmVyMCAXDTI2MTIxMzE3NDQyNloYDzIxMjYxMTE5MTc0NDI2WjAgMR4wHAYDVQQDDBVTcG90bGlnaHQgVGVzdCBTaWduZXIwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC5a7n48M+IYPSRvybWtkCMD4e8xfUgfFqxqBjEllkNTQ0qKrSa2eKykp6LwP4fbdLP5EXCLyTGsnFEQ33lz+GodjNQUMWKHM6jLxhvlvt+FBOCPZJbR87j9wAh/sjJZeEIWS5SoC25MnxGdQk//kvuD2/v4YZ1De/tqNiZID2lPY7zb/obT1nUpJWIlbK5O4QLe0iKCXEVMgrzb5efU75o3P2PEp8WFdXz6F+sy6TNOqis+be4iaNsW+qN8+UkAa8KrZ2iK/lbEIzNUdx/gaaxJD1+GT49b085wDALyGwgQbMDocVPwd0AKH9HvP5Pefi2EqaZIGPIFlc0nRcF7FQNAgMBAAGjUzBRMB0GA1UdDgQWBBQ3ZXtxy/zr5JEl2UlhaNwOBa7zuDAfBgNVHSMEGDAWgBQ3ZXtxy/zr5JEl2UlhaNwOBa7zuDAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4IBAQA/0Jm2he9ZtgtmZaVHtjw2GrZqCqMY7G7aqFvrMfx3kiLRGUkMJ2SCF2Xogh4NA4KNsaW345etBzPtZ9DyFyUsZGr1jnb/wTg+ZJVHwPAp6wGAT/CYoPniMX3XRf3/xRrp0ggfdeAlwe8r/hDJInPiitpCxS2QzNu7s/d+PJGDaEdp5asOSrL9h3k3lGw07bwHNTFHyqMw955gaGSuuZQ/05uw7tNCGkzerOX6bfXCyRTbteTjENHwB4LKu/lzzHUFAhAyoMQ36atFOQ9lfKlHRbeAykHGmLmorXrfKKkXlD8MAjm6qLy/kscB3Sh8XAxzuZAP2pBc3U62816Y0JCn";

        private readonly JsonWebTokenHandler _handler;

        public JsonWebTokenHandlerTests()
        {
            var json = new JsonConverter();
            var base64 = new Base64Converter();
            _handler = new JsonWebTokenHandler(json, base64, new JwtParser(json), new JwtSignatureVerifier(base64, json, new CryptoFactory()));
        }

        public class Claims
        {
            [JsonProperty("sub")]
            public string Subject { get; set; }

            [JsonProperty("device_id")]
            public string DeviceId { get; set; }
        }

        [Fact]
        public void CompactTokenIsParsedWhenTheSignatureIsNotChecked()
        {
            var token = Compact("{\"alg\":\"RS256\",\"typ\":\"JWT\"}", "{\"sub\":\"user-1\",\"device_id\":\"dev-7\"}");

            var jwt = _handler.Deserialize<Claims>(token, ValidationPolicy.IgnoreSignature);

            Assert.Equal("user-1", jwt.Payload.Subject);
            Assert.Equal("dev-7", jwt.Payload.DeviceId);
            Assert.Contains("RS256", jwt.Header);
        }

        [Fact]
        public void TextWithoutThreePartsIsNoToken()
        {
            Assert.Throws<ArgumentException>(() => _handler.Deserialize<Claims>("abc.def", ValidationPolicy.IgnoreSignature));
        }

        [Fact]
        public void NullPayloadIsNoToken()
        {
            Assert.Throws<ArgumentException>(() => _handler.Deserialize<Claims>(Compact("{\"alg\":\"RS256\"}", "null"), ValidationPolicy.IgnoreSignature));
        }

        [Fact]
        public void SignatureCheckAcceptsOnlyRs256()
        {
            var token = Compact("{\"alg\":\"HS256\",\"typ\":\"JWT\"}", "{\"sub\":\"user-1\"}");

            Assert.Throws<NotSupportedException>(() => _handler.Deserialize<Claims>(token));
        }

        [Fact]
        public void SignatureCheckRefusesACertificateThatIsNotTrusted()
        {
            var token = Compact("{\"alg\":\"RS256\",\"x5c\":[\"" + UntrustedCertificate + "\"]}", "{\"sub\":\"user-1\"}");

            Assert.ThrowsAny<AuthenticationException>(() => _handler.Deserialize<Claims>(token));
        }

        private static string Compact(string header, string payload)
        {
            return Base64Url(header) + "." + Base64Url(payload) + "." + Base64Url("not a real signature");
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
