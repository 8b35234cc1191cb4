/*
 * Verifies a timestamp token against the signature bytes it covers and converts its FILETIME to
 * UTC. It then copies out the signer certificate, frees the native signer context and requires a
 * chain for it to build at that time; signTime keeps a value only when both checks pass.
 */
using System;
using System.Runtime.InteropServices;
using Dalrotia.Common.Crypto.Win32;

namespace Dalrotia.Common.Crypto
{
    public class CryptTimeStamp : ICryptTimeStamp
    {
        public unsafe Boolean Verify(byte[] signature, byte[] timeStamp, ref DateTime? signTime)
        {
            // Cleared first so every false return leaves it null.
            signTime = null;

            var signatureSize = (uint) signature.Length;
            var timeStampSize = (uint) timeStamp.Length;

            CRYPT_TIMESTAMP_CONTEXT* pTsContext;
            CERT_CONTEXT* pTsSigner;

            if (!Crypt32.CryptVerifyTimeStampSignature(timeStamp, timeStampSize, signature, signatureSize, null, out pTsContext, &pTsSigner, null))
            {
                return false;
            }
            // FILETIME splits the 100-ns tick count into two 32-bit halves; e.g. high 1, low 5
            // gives (1 << 32) + 5 = 4294967301.
            long highDateTime = pTsContext->pTimeStamp->ftTime.dwHighDateTime;
            highDateTime = highDateTime << 32;
            
            signTime = DateTime.FromFileTimeUtc(highDateTime + (uint)pTsContext->pTimeStamp->ftTime.dwLowDateTime);

            // The call above checks the signature only, not the signer: the signer's chain must be
            // trusted at the signing time.
            var signerCertificate = new byte[pTsSigner->cbCertEncoded];
            Marshal.Copy((IntPtr)pTsSigner->pbCertEncoded, signerCertificate, 0, signerCertificate.Length);
            // Freed only after the encoded bytes have been copied out.
            Crypt32.CertFreeCertificateContext(pTsSigner);
            if (!new X509Chain(true).Build(new X509Certificate(signerCertificate), signTime))
            {
                signTime = null;
                return false;
            }
            return true;
        }
    }
}
