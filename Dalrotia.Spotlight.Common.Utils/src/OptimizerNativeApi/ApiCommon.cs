/*
 * Native entry-point signature and integer application codes.
 */
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils.OptimizerNativeApi
{
    public static class ApiCommon
    {
        /// <summary>
        /// Stdcall function pointer taking an int code; the bool result marshals as a 4-byte Win32
        /// BOOL by default.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate bool CommonV1SetApplication(int application);

        /// <summary>
        /// Plain int constants rather than an enum, so any int can be passed.
        /// </summary>
        public const int ApplicationSystemSpeedup = 1;
        public const int ApplicationPrivacyOptimizer = 3;
        public const int ApplicationSpotlight = 5;
    }
}
