using System;
using System.Security.Cryptography;
using System.Text;
using Dalrotia.Common.Crypto;
using Xunit;

namespace Spotlight.Tests.Crypto
{
    public class CryptoFactoryTests
    {
        // Self-signed RSA certificate (CN=Spotlight Test Signer) and its RSA/SHA-256 signature over "header.payload".
        private const string CertificateDer =
            "MIICHjCCAYegAwIBAgIUb82mj5JL6t/kg9mIEsTeI/TpYyQwDQYJKoZIhvcNAQELBQAwIDEeMBwGA1UEAwwVU3BvdGxpZ2h0IFRlc3QgU2lnbmVyMCAXDTI2MTIxMzE3MzQwMFoYDzIxMjYxMTE5MTczNDAwWjAgMR4wHAYDVQQDDBVTcG90bGlnaHQgVGVzdCBTaWduZXIwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAM088Uw1wARVx3XSZbI/4mbF+PnVYr+3Mb7yfyxMsGxpC1gV+PGoQEbg/U3aKPa+NsJjTYdDs+dTb4VahLVSxF2NWY5iI4k4qx9dIUI1u6G02XuEKL1QnDuwZERfH1uLxP/6NcoaPgq1aDlh3WgmdgW1dVhxXzWlXLc6kOzQwqKdAgMBAAGjUzBRMB0GA1UdDgQWBBSmlhNMIox6qr+Lk0usRyKB+IV2IDAfBgNVHSMEGDAWgBSmlhNMIox6qr+Lk0usRyKB+IV2IDAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAJJK2Wnl/mFlgkEBX4cjxBsRc5GuHbRuTYshskHM/XWMnQ73hLmh68VI520rki9SH4QEB0mJnwf0aDV6Lh8xciOxSYB+P+gGxVxA0pxysy5veDAyYnac5qvl/UbVG1gW0bYjXymgcCFq6/UeLrZ190VsyCoZv8WxHs/HcI5SLrgU";
        private const string Signature =
            "dHWj9DLonbXGspfc2S//PztLUi4Lywdg+OGjc//Vt5uCaeqfvfTDfoc2gujHQvtdcb2N+Ahdlf69BSigRzbumgebAYUbs3N4e1HQz2JiWuVj4Vcyn/8jKZDjiZOhulz09QBh8Mc9g70gvekDkGCN8a0DFZhHjd1x8kjoFhyIr9E=";

        private readonly ICryptoFactory _factory = new CryptoFactory();

        [Fact]
        public void RsaHandlerVerifiesSignatureOfCertificateKey()
        {
            var certificate = _factory.CreateX509Certificate(Convert.FromBase64String(CertificateDer));
            var rsa = _factory.CreateRSAHandler(certificate);
            var signature = Convert.FromBase64String(Signature);
            var sha256 = CryptoConfig.MapNameToOID("SHA256");

            Assert.Equal("Spotlight Test Signer", certificate.CommonName);
            Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("header.payload"), sha256, signature));
            Assert.False(rsa.VerifyData(Encoding.UTF8.GetBytes("header.payloaD"), sha256, signature));
        }
    }
}
