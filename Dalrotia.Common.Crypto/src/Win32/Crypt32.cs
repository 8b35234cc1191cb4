/*
 * Declares the native crypt32 timestamp-verification and certificate-free entry points. An
 * overload pins managed byte arrays and the caller's out variable, so the native call writes its
 * results straight into caller storage.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Common.Crypto.Win32
{
    public static class Crypt32
    {
        /// <summary>
        /// Restricts the DLL search to the system directory; SetLastError lets callers read the
        /// Win32 error after a false return.
        /// </summary>
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		[DllImport("Crypt32", EntryPoint = "CryptVerifyTimeStampSignature", ExactSpelling = true, SetLastError = true)]
		public static extern unsafe bool CryptVerifyTimeStampSignature(
			byte* pbTSContentInfo,
			UInt32 cbTSContentInfo,
			[Optional]
			byte* pbData,
			UInt32 cbData,
			[Optional]
			void* hAdditionalStore,
			CRYPT_TIMESTAMP_CONTEXT** ppTsContext,
			[Optional]
			CERT_CONTEXT** ppTsSigner,
			[Optional]
			void** phStore);
        public static unsafe bool CryptVerifyTimeStampSignature(
            byte[] pbTSContentInfo,
            UInt32 cbTSContentInfo,
            byte[] pbData,
            UInt32 cbData,
            void* hAdditionalStore,
            out CRYPT_TIMESTAMP_CONTEXT* ppTsContext,
            CERT_CONTEXT** ppTsSigner,
            void** phStore)
        {
            // Taking the out parameter's address pins the caller's variable, so the native pointer
            // lands there directly; a null or empty array fixes to a null pointer, which suits the
            // optional pbData.
            fixed (CRYPT_TIMESTAMP_CONTEXT** ppTsContext2 = &ppTsContext)
            fixed (byte* pbTSContentInfo2 = pbTSContentInfo)
            fixed (byte* pbData2 = pbData)
            {
                return CryptVerifyTimeStampSignature(pbTSContentInfo2, cbTSContentInfo, pbData2, cbData, hAdditionalStore, ppTsContext2, ppTsSigner, phStore);
            }
        }

        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [DllImport("Crypt32", EntryPoint = "CertFreeCertificateContext", ExactSpelling = true, SetLastError = true)]
        public static extern unsafe bool CertFreeCertificateContext(CERT_CONTEXT* pCertContext);
    }
}
