/*
 * Restricts where the process may load DLLs from. It loads kernel32 by its full system path and
 * looks up SetDefaultDllDirectories. If that export exists, it is called with the System32-only
 * flag. If kernel32 fails to load or the call fails, an error is written to the Windows event log
 * under the process name and the process exits with ApiCallFailed. If the export is absent, only a
 * warning is logged and startup continues.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils
{
    internal static class DllHijackPreventionHelper
    {
        public static void PreventDllHijacking()
        {
            // The absolute path from Environment.SystemDirectory keeps kernel32 itself from being
            // resolved through the search path that is about to be restricted; flags 0 gives plain
            // LoadLibrary behaviour.
            var loadHandle = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "kernel32.dll"), IntPtr.Zero, 0);
            if (loadHandle == IntPtr.Zero)
            {
                int loadError = Marshal.GetLastWin32Error();
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Error loading kernel32.dll: {loadError}", EventLogEntryType.Error);
                Environment.Exit((int)ExitCode.ApiCallFailed);
            }

            var pSetDefaultDllDirectories = NativeMethods.GetProcAddress(loadHandle, "SetDefaultDllDirectories");
            // The error is read right after GetProcAddress and before any other native call can
            // overwrite it, so the warning in the else branch reports this lookup's error.
            int getProcError = Marshal.GetLastWin32Error();
            if (pSetDefaultDllDirectories != IntPtr.Zero)
            {
                var setError = NativeMethods.SetDefaultDllDirectories(NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32);
                // The native function returns a BOOL, read here through IntPtr, so zero means the
                // search path was not changed.
                if (setError == IntPtr.Zero)
                {
                    int setDefaultDllError = Marshal.GetLastWin32Error();
                    EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable to SetDefaultDllDirectories: {setDefaultDllError}", EventLogEntryType.Error);
                    Environment.Exit((int)ExitCode.ApiCallFailed);
                }
            }
            else
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable get address of SetDefaultDllDirectories: {getProcError}", EventLogEntryType.Warning);
        }

        /// <summary>
        /// SetLastError = true on each import is what lets Marshal.GetLastWin32Error return the
        /// code of the failed call.
        /// </summary>
        private static class NativeMethods
        {
            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms684179(v=vs.85).aspx
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "LoadLibraryEx")]
            internal static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryFlags dwFlags);

            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms683212(v=vs.85).aspx
            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true, ExactSpelling = true)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);


            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms684178(v=vs.85).aspx
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
            internal static extern IntPtr SetDefaultDllDirectories(LoadLibraryFlags dwFlags);

            // https://msdn.microsoft.com/en-us/library/windows/desktop/ms684175(v=vs.85).aspx?cs-save-lang=1&cs-lang=cpp#enfourcement
            [Flags]
            internal enum LoadLibraryFlags : uint
            {
                /// <summary>
                /// Same value as the Win32 LOAD_LIBRARY_SEARCH_SYSTEM32 flag, so later loads
                /// without a full path search only the system directory.
                /// </summary>
                LoadLibrarySearchSystem32 = 0x00000800
            }
        }

        internal enum ExitCode
        {
            ApiCallFailed = -43
        }
    }
}
