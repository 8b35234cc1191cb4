/*
 * Restricts where the process may load DLLs from, before anything else needs them. It loads
 * kernel32.dll by its full System32 path and looks up the SetDefaultDllDirectories export. If the
 * export exists, it calls it so that later loads search only the system directory. If kernel32.dll
 * cannot be loaded, or the call fails, it writes an Error entry to the event log under the process
 * name and ends the process with ExitCode.ApiCallFailed. If the export is missing, it logs only a
 * Warning and lets startup continue with the usual search order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal static class DllHijackPreventionHelper
    {
        private static class NativeMethods
        {
            [Flags]
            internal enum LoadLibraryFlags : uint
            {
                /// <summary>
                /// LOAD_LIBRARY_SEARCH_SYSTEM32: later loads without a full path are looked up only
                /// in the System32 directory.
                /// </summary>
                LoadLibrarySearchSystem32 = 0x00000800,
            }

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr LoadLibraryEx(
                string lpFileName,
                IntPtr hReservedNull,
                LoadLibraryFlags dwFlags);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            internal static extern IntPtr GetProcAddress(
                IntPtr hModule,
                [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
            internal static extern IntPtr SetDefaultDllDirectories(
                LoadLibraryFlags dwFlags);
        }

        internal enum ExitCode
        {
            /// <summary>
            /// Both fatal paths in PreventDllHijacking use this one process exit code.
            /// </summary>
            ApiCallFailed = -43,
        }

        public static void PreventDllHijacking()
        {
            // Disable the use of the current directory for DLL search.
            string kernel32Path = Path.Combine(Environment.SystemDirectory, "kernel32.dll");
            // Default flags are zero and the path is absolute, so the System32 copy is loaded
            // rather than whatever the normal search would find first.
            IntPtr k = NativeMethods.LoadLibraryEx(kernel32Path, IntPtr.Zero, default);
            if (k == IntPtr.Zero)
            {
                int lasterror = Marshal.GetLastWin32Error();
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Error loading kernel32.dll: {lasterror}", EventLogEntryType.Error);
                Environment.Exit((int)ExitCode.ApiCallFailed);
                return;
            }

            IntPtr proc = NativeMethods.GetProcAddress(k, "SetDefaultDllDirectories");
            // The error code is read right after GetProcAddress, so the warning below reports that
            // call's error and not a later one.
            int lastwin32error1 = Marshal.GetLastWin32Error();
            if (proc != IntPtr.Zero)
            {
                // The native function returns a BOOL, here read as an IntPtr, so zero means
                // failure.
                if (NativeMethods.SetDefaultDllDirectories(NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32) == IntPtr.Zero)
                {
                    int lasterror = Marshal.GetLastWin32Error();
                    EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable to SetDefaultDllDirectories: {lasterror}", EventLogEntryType.Error);
                    Environment.Exit((int)ExitCode.ApiCallFailed);
                    return;
                }
            }
            else
            {
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable get address of SetDefaultDllDirectories: {lastwin32error1}", EventLogEntryType.Warning);
            }
        }
    }
}
