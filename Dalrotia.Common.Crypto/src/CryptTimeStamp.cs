using System;
using Dalrotia.Common.Crypto.Win32;

namespace Dalrotia.Common.Crypto
{
    public class CryptTimeStamp : ICryptTimeStamp
    {
        public unsafe Boolean Verify(byte[] signature, byte[] timeStamp, ref DateTime? signTime)
        {
            signTime = null;

            var signatureSize = (uint) signature.Length;
            var timeStampSize = (uint) timeStamp.Length;

            CRYPT_TIMESTAMP_CONTEXT* pTsContext;

            if (!Crypt32.CryptVerifyTimeStampSignature(timeStamp, timeStampSize, signature, signatureSize, null, out pTsContext, null, null))
            {
                return false;
            }
            long highDateTime = pTsContext->pTimeStamp->ftTime.dwHighDateTime;
            highDateTime = highDateTime << 32;
            
            signTime = DateTime.FromFileTimeUtc(highDateTime + (uint)pTsContext->pTimeStamp->ftTime.dwLowDateTime);
            return true;
        }
    }
}
