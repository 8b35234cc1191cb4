/*
 * Interop declarations for a native registry scan: a packed item struct, stdcall signatures for
 * scanning, cleaning one item and cancelling, and content codes. Scanned items reach managed code
 * through the callback delegate, and a cleaned item goes back to native code as the same struct,
 * so its layout must match the native one exactly.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    public static class ApiDeviceOptimization
    {
        /// <summary>
        /// Pack = 1 leaves no padding, so field order and sizes must equal the native definition;
        /// each LPWStr field is a pointer to a null-terminated UTF-16 string and each bool is a
        /// 4-byte BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RegistryV1ScanItem
        {
            public uint Content;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string RuleCategory;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string RuleSubcategory;

            public bool Checked;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Warning;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Key;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Item;
        };

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void RegistryV1ScanCallback(RegistryV1ScanItem item);

        /// <summary>
        /// Native code invokes scanCallback with item values; if it keeps the pointer beyond this
        /// call, the delegate must stay referenced so it is not collected.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int RegistryV2Scan(RegistryV1ScanCallback scanCallback, int sessionId, [MarshalAs(UnmanagedType.LPWStr)] string sdfLocation);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool RegistryV2CleanItem(RegistryV1ScanItem item);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void RegistryV1CancelScan();

        /// <summary>
        /// ContentDatabase has the same value 3 as ApiPrivacy.ContentDatabase.
        /// </summary>
        public const int ContentRegistry = 2;
        public const int ContentDatabase = 3;
    }
}
