/*
 * Wraps an X509Certificate2 and works out its simple subject name and base64 public key once, at
 * construction.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Common.Crypto
{
    public class X509Certificate : IX509Certificate
    {
        public X509Certificate(byte[] rawData)
        {
            Certificate = new X509Certificate2(rawData);
            // Passing false reads the subject name, not the issuer.
            CommonName = Certificate.GetNameInfo(X509NameType.SimpleName, false);
            // Only the encoded public key value is base64-encoded, not the whole certificate.
            PublicKey = Convert.ToBase64String(Certificate.PublicKey.EncodedKeyValue.RawData);
        }

        public X509Certificate(X509Certificate2 certificate)
        {
            Certificate = certificate;
            CommonName = Certificate.GetNameInfo(X509NameType.SimpleName, false);
            PublicKey = Convert.ToBase64String(Certificate.PublicKey.EncodedKeyValue.RawData);
        }

        public X509Certificate2 Certificate { get; }
        public string CommonName { get; }
        public string PublicKey { get; }
    }
}
