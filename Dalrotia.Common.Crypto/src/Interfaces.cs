using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Common.Crypto
{
    /// <summary>
    /// Hands out the crypto helpers, so callers depend on interfaces only.
    /// </summary>
    public interface ICryptoFactory
    {
        IAesCryptoService CreateAesCryptoService();
        ICryptTimeStamp CreateCryptTimeStamp();
        IPBKDF2 CreatePBKDF2();
        IRSAHandler CreateRSAHandler(IX509Certificate certificate);
        ISHA256 CreateSHA256();
        IX509Certificate CreateX509Certificate(Byte[] rawData);
        IX509Certificate Createx509Certificate(X509Certificate2 certificate);
        IX509Chain CreateX509Chain(bool useMachineContext);
    }

    public interface IAesCryptoService
    {
        byte[] Encrypt(byte[] valueToEncrypt, byte[] keyValue);
        byte[] Decrypt(byte[] encryptedValue, byte[] keyValue);
    }

    public interface ICryptTimeStamp
    {
        /// <summary>
        /// Checks the time stamp over signature; signTime gets the signing time when it holds.
        /// </summary>
        Boolean Verify(byte[] signature, byte[] timeStamp, ref DateTime? signTime);
    }

    public interface IPBKDF2
    {
        byte[] GenerateKey(string password, string salt, int iterations, int keyByteLength);
    }

    public interface IRSAHandler
    {
        bool VerifyData(byte[] buffer, object halg, byte[] signature);
    }

    public interface ISHA256 : IDisposable
    {
        byte[] ComputeHash(byte[] buffer);
    }

    public interface IX509Certificate
    {
        X509Certificate2 Certificate { get; }
        string CommonName { get; }
        string PublicKey { get; }
    }

    public interface IX509Chain
    {
        List<IX509Certificate> ChainCertificates { get; }
        bool Build(IX509Certificate certificate, DateTime? verifyTime);
    }
}
