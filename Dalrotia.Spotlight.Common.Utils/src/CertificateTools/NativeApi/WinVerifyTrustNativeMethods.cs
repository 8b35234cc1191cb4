using System;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools.NativeApi
{
    /// <summary>
    /// Calls WinVerifyTrust with the generic Authenticode policy (WINTRUST_ACTION_GENERIC_VERIFY_V2)
    /// on one file, without any UI, then releases the state the check kept.
    /// </summary>
    internal static class WinVerifyTrustNativeMethods
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        private const uint WtdUiNone = 2;
        private const uint WtdRevokeNone = 0;
        private const uint WtdRevokeWholeChain = 1;
        private const uint WtdChoiceFile = 1;
        private const uint WtdStateActionVerify = 1;
        private const uint WtdStateActionClose = 2;
        private const uint WtdCacheOnlyUrlRetrieval = 0x1000;

        /// <summary>
        /// Returns the WinVerifyTrust result, 0 when the signature is valid. With preventOnlineCheck
        /// the revocation check uses only cached data.
        /// </summary>
        public static uint WinVerifyTrust(string file, WinVerifyTrustDelegate winVerifyTrust, out int lastWin32Error, bool preventOnlineCheck)
        {
            var fileInfo = new WintrustFileInfo
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WintrustFileInfo)),
                pcwszFilePath = file
            };

            var fileInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WintrustFileInfo)));
            var actionPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            var dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WintrustData)));
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
                Marshal.StructureToPtr(GenericVerifyV2, actionPtr, false);

                var data = new WintrustData
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WintrustData)),
                    dwUIChoice = WtdUiNone,
                    fdwRevocationChecks = preventOnlineCheck ? WtdRevokeNone : WtdRevokeWholeChain,
                    dwUnionChoice = WtdChoiceFile,
                    pFile = fileInfoPtr,
                    dwStateAction = WtdStateActionVerify,
                    dwProvFlags = preventOnlineCheck ? WtdCacheOnlyUrlRetrieval : 0
                };
                Marshal.StructureToPtr(data, dataPtr, false);

                var result = winVerifyTrust(new IntPtr(-1), actionPtr, dataPtr);
                lastWin32Error = Marshal.GetLastWin32Error();

                // The verify call keeps state (hWVTStateData) that has to be released with a close
                // call on the same data.
                data = (WintrustData)Marshal.PtrToStructure(dataPtr, typeof(WintrustData));
                data.dwStateAction = WtdStateActionClose;
                Marshal.StructureToPtr(data, dataPtr, true);
                winVerifyTrust(new IntPtr(-1), actionPtr, dataPtr);

                return result;
            }
            finally
            {
                Marshal.DestroyStructure(fileInfoPtr, typeof(WintrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPtr);
                Marshal.FreeHGlobal(actionPtr);
                Marshal.FreeHGlobal(dataPtr);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WintrustFileInfo
        {
            public uint cbStruct;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WintrustData
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }
    }
}
