/*
 * Limits the default native DLL search path of the process to System32. It loads kernel32 by full
 * path and looks up whether SetDefaultDllDirectories is exported; if it is, it calls it. A failed
 * kernel32 load or a failed call writes an event-log error and ends the process with -43. If the
 * export is missing, it only logs a warning, and the process continues with the default search
 * order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    static class DllHijackPreventionHelper
    {
        public static void PreventDllHijacking()
        {
            // Uses the system directory's full path so kernel32 itself is not resolved through the
            // search path; the flags are 0.
            var kernel32Handle = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "kernel32.dll"), IntPtr.Zero, 0);
            if (kernel32Handle == IntPtr.Zero)
            {
                var lastError = Marshal.GetLastWin32Error();
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Error loading kernel32.dll: {lastError}", EventLogEntryType.Error);
                Environment.Exit((int)ExitCode.ApiCallFailed);
            }

            var procAddr = NativeMethods.GetProcAddress(kernel32Handle, "SetDefaultDllDirectories");
            // The last error is read right away, before later platform calls can overwrite it.
            var getProcAddressLastError = Marshal.GetLastWin32Error();

            if (procAddr != IntPtr.Zero)
            {
                // load dlls only from System32
                var handle = NativeMethods.SetDefaultDllDirectories(
                    NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32);

                // The native function returns a BOOL, received here as IntPtr, so zero means the
                // call failed.
                if (handle == IntPtr.Zero)
                {
                    var lastError = Marshal.GetLastWin32Error();
                    EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable to SetDefaultDllDirectories: {lastError}",
                        EventLogEntryType.Error);
                    Environment.Exit((int)ExitCode.ApiCallFailed);
                }

            }
            else
            {
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable get address of SetDefaultDllDirectories: {getProcAddressLastError}",
                    EventLogEntryType.Warning);
            }
        }

        internal enum ExitCode
        {
            /// <summary>
            /// Cast to int, this becomes the process exit code.
            /// </summary>
            ApiCallFailed = -43
        }
        private static class NativeMethods
        {
            [Flags]
            internal enum LoadLibraryFlags : uint
            {
                LoadLibrarySearchSystem32 = 0x00000800,
            }

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern IntPtr LoadLibraryEx(
                string lpFileName,
                IntPtr hReservedNull,
                LoadLibraryFlags dwFlags);

            /// <summary>
            /// GetProcAddress takes an ANSI procedure name, so the string is marshalled as LPStr
            /// and any unmappable character throws instead of being mapped to a best-fit character.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
            internal static extern IntPtr SetDefaultDllDirectories(LoadLibraryFlags dwFlags);
        }
    }
}
