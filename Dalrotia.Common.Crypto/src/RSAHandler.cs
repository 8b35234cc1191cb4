using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Dalrotia.Common.Crypto.Win32;

namespace Dalrotia.Common.Crypto
{
    public class RSAHandler : IRSAHandler
    {
        private readonly RSACryptoServiceProvider _rsa;

        public RSAHandler(IX509Certificate certificate)
        {
            // Read once at construction. The cast throws InvalidCastException when the
            // certificate's key is not an RSACryptoServiceProvider.
            _rsa = (RSACryptoServiceProvider) certificate.Certificate.PublicKey.Key;
        }
         
        /// <summary>
        /// Verify the given data against the given signature.
        /// </summary>
        /// <param name="buffer">The data to verify.</param>
        /// <param name="halg">The hash algorithm for the data to verify.</param>
        /// <param name="signature">The signature to verify.</param>
        public bool VerifyData(byte[] buffer, object halg, byte[] signature)
        {
            // halg may be a hash name string, HashAlgorithm or Type. A mismatch returns false.
            return _rsa.VerifyData(buffer, halg, signature);
        }

    }
}
