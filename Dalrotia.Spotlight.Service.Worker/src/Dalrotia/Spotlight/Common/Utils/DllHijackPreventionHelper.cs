/*
 * Restricts where the process searches for DLLs by loading kernel32.dll by full path from the
 * system directory, looking up SetDefaultDllDirectories in it and, when that export exists,
 * limiting the default search to System32. Failure to load kernel32.dll or to set the directories
 * is written to the Windows event log under the process name and ends the process with exit code
 * -43. If the export is missing, only a warning is logged and startup continues with the normal
 * search order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using static System.Environment;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal static class DllHijackPreventionHelper
    {
        internal enum ExitCode
        {
            /// <summary>
            /// Shared by both fatal paths, so a -43 exit code alone does not tell which Win32 call
            /// failed; the event log entry does.
            /// </summary>
            ApiCallFailed = -43,
        }
        private static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryFlags dwFlags);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)]string procName);

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
            internal static extern IntPtr SetDefaultDllDirectories(LoadLibraryFlags dwFlags);

            [Flags]
            internal enum LoadLibraryFlags : uint
            {
                LoadLibrarySearchSystem32 = 0x00000800
            }
        }

        public static void PreventDllHijacking()
        {
            string filePath = Path.Combine(SystemDirectory, "kernel32.dll");
            // The absolute path built from the system directory makes the loader take this exact
            // kernel32.dll rather than searching for it, and flags 0 request a plain load.
            IntPtr kernelHandle = NativeMethods.LoadLibraryEx(filePath, IntPtr.Zero, 0);
            if (kernelHandle == IntPtr.Zero)
            {
                int lastError = Marshal.GetLastWin32Error();
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                                    $"Error loading kernel32.dll: {lastError}",
                                    EventLogEntryType.Error);
                //exits process if loading kernel32.dll fails
                Environment.Exit((int)ExitCode.ApiCallFailed);
            }

            // The export name is passed as an ANSI string because GetProcAddress only accepts ANSI
            // names, which matches the Ansi and ExactSpelling import above.
            IntPtr setDefaultDllDirectoriesAddr = NativeMethods.GetProcAddress(kernelHandle, "SetDefaultDllDirectories");

            // Read straight after GetProcAddress so the warning branch reports that call's error
            // before any later P/Invoke can replace the stored value.
            var getLastReturnCode = Marshal.GetLastWin32Error();

            if (setDefaultDllDirectoriesAddr != IntPtr.Zero)
            {
                var isSuccess = NativeMethods.SetDefaultDllDirectories(NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32);
                // SetDefaultDllDirectories returns a Win32 BOOL, so zero means failure and any
                // nonzero value means success.
                if (isSuccess == IntPtr.Zero)
                {
                    int lastError = Marshal.GetLastWin32Error();
                    EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                                        $"Unable to SetDefaultDllDirectories: {lastError}",
                                        EventLogEntryType.Error);
                    //exits process if SetDefaultDllDirectories fails
                    Environment.Exit((int)ExitCode.ApiCallFailed);
                }
            }
            else
            {
                //compatibility mechanism in case SetDefaultDllDirectories is not available on the system
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                                    $"Unable get address of SetDefaultDllDirectories: {getLastReturnCode}",
                                    EventLogEntryType.Warning);
            }
        }
    }
}
