/*
 * Interop declarations for a native browser-privacy scan: one flat packed struct with the file,
 * registry, database and URL-cache details of an item, a bool-returning callback that receives
 * items, and stdcall signatures to scan a category and to clean one item. The struct is passed by
 * value in both directions, so its layout is shared with native code and must not drift.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    public static class ApiPrivacy
    {
        /// <summary>
        /// With sequential layout and Pack = 1, fields lie back to back in declaration order, so
        /// adding, removing or reordering any field shifts every later offset and breaks the native
        /// exchange.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BrowserPrivacyV1ScanItem
        {
            [MarshalAs(UnmanagedType.LPWStr)]   public string Browser;
            public int Content;

            /// <summary>
            /// Each bool in this struct marshals as a 4-byte BOOL, not one byte, and the native
            /// layout must match that size.
            /// </summary>
            public bool Checked;

            [MarshalAs(UnmanagedType.LPWStr)]   public string FileName;
            public uint FileAttributes;
            /// <summary>
            /// The long fields are 64-bit values whose units are set by the native side.
            /// </summary>
            public long FileSize;
            public long FileCreated;
            public long FileModified;
            public long FileAccessed;
            public bool FileKeepNotExisting;

            public int RegistryRoot;
            [MarshalAs(UnmanagedType.LPWStr)]   public string RegistryPath;
            [MarshalAs(UnmanagedType.LPWStr)]   public string RegistryKey;
            [MarshalAs(UnmanagedType.LPWStr)]   public string RegistryValue;
            [MarshalAs(UnmanagedType.LPWStr)]   public string RegistryItem;
            [MarshalAs(UnmanagedType.LPWStr)]   public string RegistryReplace;
            public bool RegistryIsValue;
            public bool RegistryIsKey;
            public bool RegistryIsPartValue;
            public bool RegistryIsMultiString;
            public bool RegistryIsNeedReplace;
            public bool RegistryIsWow64;

            [MarshalAs(UnmanagedType.LPWStr)]   public string DatabaseName;
            public long DatabaseSize;
            public uint DatabaseFormat;
            [MarshalAs(UnmanagedType.LPWStr)]   public string DatabaseQuery;
            [MarshalAs(UnmanagedType.LPWStr)]   public string DatabaseValue;
            public bool DatabaseTreatAsFile;

            [MarshalAs(UnmanagedType.LPWStr)]   public string UrlCacheName;
            [MarshalAs(UnmanagedType.LPWStr)]   public string UrlCacheSourceUrl;
            [MarshalAs(UnmanagedType.LPWStr)]   public string UrlCacheLocalFileName;
            public uint UrlCacheEntryType;
            public uint UrlCacheUseCount;
            public uint UrlCacheHitRate;
            public long UrlCacheSize;
            public long UrlCacheLastModified;
            public long UrlCacheExpiration;
            public long UrlCacheLastAccessed;
            public long UrlCacheLastSynced;
            [MarshalAs(UnmanagedType.LPWStr)]   public string UrlCacheHeaderInfo;
            [MarshalAs(UnmanagedType.LPWStr)]   public string UrlCacheFileExt;
        };

        /// <summary>
        /// Unlike RegistryV1ScanCallback, this callback returns a bool, which goes back to native
        /// code after each item.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool BrowserPrivacyV1ScanCallback(BrowserPrivacyV1ScanItem item);

        /// <summary>
        /// category takes a code such as CategoryCookies; sdfLocation is marshalled as a UTF-16
        /// pointer that is valid only for the duration of the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool BrowserPrivacyV2Scan(int category, BrowserPrivacyV1ScanCallback scanCallback, [MarshalAs(UnmanagedType.LPWStr)] string sdfLocation);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool BrowserPrivacyV2CleanItem(BrowserPrivacyV1ScanItem item);

        /// <summary>
        /// CategoryCookies is the only category code declared here; ContentDatabase repeats the
        /// value 3 from ApiDeviceOptimization.
        /// </summary>
        public const int CategoryCookies         = 1;
        public const int ContentDatabase = 3;
    }
}
