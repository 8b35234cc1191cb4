using System;
using System.Runtime.InteropServices.ComTypes;

namespace Dalrotia.Common.Crypto.Win32
{
    /// <summary>
    /// Windows CRYPT_TIMESTAMP_CONTEXT (wincrypt.h).
    /// </summary>
    public unsafe struct CRYPT_TIMESTAMP_CONTEXT
    {
        public UInt32 cbEncoded;
        public byte* pbEncoded;
        public CRYPT_TIMESTAMP_INFO* pTimeStamp;
    }

    /// <summary>
    /// Windows CRYPT_TIMESTAMP_INFO (wincrypt.h).
    /// </summary>
    public unsafe struct CRYPT_TIMESTAMP_INFO
    {
        public UInt32 dwVersion;
        public CRYPT_ALGORITHM_IDENTIFIER Policy;
        public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
        public CRYPTOAPI_BLOB HashedMessage;
        public CRYPTOAPI_BLOB SerialNumber;
        public FILETIME ftTime;
        public void* pvAccuracy;
        public BOOL fOrdering;
        public CRYPTOAPI_BLOB Nonce;
        public CRYPTOAPI_BLOB Tsa;
        public UInt32 cExtension;
        public void* rgExtension;
    }

    public struct CRYPT_ALGORITHM_IDENTIFIER
    {
        public PSTR pszObjId;
        public CRYPTOAPI_BLOB Parameters;
    }

    public unsafe struct CRYPTOAPI_BLOB
    {
        public UInt32 cbData;
        public byte* pbData;
    }

    /// <summary>
    /// Windows CERT_CONTEXT (wincrypt.h).
    /// </summary>
    public unsafe struct CERT_CONTEXT
    {
        public UInt32 dwCertEncodingType;
        public byte* pbCertEncoded;
        public UInt32 cbCertEncoded;
        public void* pCertInfo;
        public void* hCertStore;
    }
}
