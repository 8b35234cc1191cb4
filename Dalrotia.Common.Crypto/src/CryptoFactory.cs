/*
 * Hands out the library's crypto wrappers through one factory that DryIoc exports as
 * ICryptoFactory. With IfAlreadyExported.Keep, a registration that already exists for that
 * contract stays in place. Every Create method builds a fresh instance on each call, with no
 * caching and no state shared between results.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using DryIocAttributes;

namespace Dalrotia.Common.Crypto
{
    [ExportEx(typeof(ICryptoFactory), IfAlreadyExported.Keep)]
    public class CryptoFactory : ICryptoFactory
    {
        public IAesCryptoService CreateAesCryptoService()
        {
            return new AesCryptoService();
        }

        public ICryptTimeStamp CreateCryptTimeStamp()
        {
            return new CryptTimeStamp();
        }

        public IPBKDF2 CreatePBKDF2()
        {
            return new PBKDF2();
        }

        public IRSAHandler CreateRSAHandler(IX509Certificate certificate)
        {
            return new RSAHandler(certificate);
        }

        public ISHA256 CreateSHA256()
        {
            return new SHA256();
        }

        public IX509Certificate CreateX509Certificate(Byte[] rawData)
        {
            return new X509Certificate(rawData);
        }

        public IX509Certificate Createx509Certificate(X509Certificate2 certificate)
        {
            return new X509Certificate(certificate);
        }

        /// <summary>
        /// The flag picks the machine store context instead of the current user's when the wrapped
        /// chain looks up certificates.
        /// </summary>
        public IX509Chain CreateX509Chain(bool useMachineContext)
        {
            return new X509Chain(useMachineContext);
        }
    }
}
