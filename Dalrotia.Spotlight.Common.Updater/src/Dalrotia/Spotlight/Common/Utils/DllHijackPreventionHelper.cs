/*
 * Restricts the process's default DLL search path to System32 by calling SetDefaultDllDirectories
 * with the System32 search flag. It first loads kernel32.dll by its full System32 path, then looks
 * up SetDefaultDllDirectories by name, and calls it only if that lookup succeeds. If the lookup
 * fails, a warning is written to the Windows event log and the process continues with the default
 * search order. If kernel32 cannot be loaded or the call fails, an error event is written and the
 * process exits with ApiCallFailed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrotia.Spotlight.Common.Utils;

internal static class DllHijackPreventionHelper
{
    public static void PreventDllHijacking()
    {
        // The full path from Environment.SystemDirectory means this load does not itself depend on
        // the search order that is about to be restricted.
        var pKernel32 = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "kernel32.dll"),
            IntPtr.Zero, 0);
        // Read immediately after the call, because with SetLastError = true the stored error would
        // be overwritten by the next P/Invoke.
        var error = Marshal.GetLastWin32Error();
        if (pKernel32 == IntPtr.Zero)
        {
            EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                $"Error loading kernel32.dll: {error}", EventLogEntryType.Error);
            Environment.Exit((int)ExitCode.ApiCallFailed);
        }

        // Looked up by name instead of being called directly, so that a kernel32 without this
        // export leads to the warning branch rather than a failed call.
        var pFunc = NativeMethods.GetProcAddress(pKernel32, "SetDefaultDllDirectories");
        error = Marshal.GetLastWin32Error();
        if (pFunc != IntPtr.Zero)
        {
            // The native function returns zero on failure, which is why the result is compared
            // with IntPtr.Zero.
            if (NativeMethods.SetDefaultDllDirectories(NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32) ==
                IntPtr.Zero)
            {
                var noError = Marshal.GetLastWin32Error();
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                    $"Unable to SetDefaultDllDirectories: {noError}", EventLogEntryType.Error);
                Environment.Exit((int)ExitCode.ApiCallFailed);
            }
        }
        else
        {
            // Only a warning: execution continues without the restricted search path instead of
            // exiting.
            EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
                $"Unable get address of SetDefaultDllDirectories: {error}", EventLogEntryType.Warning);
        }
    }

    internal enum ExitCode
    {
        /// <summary>
        /// Cast to int and passed to Environment.Exit, so the process exit code is -43.
        /// </summary>
        ApiCallFailed = -43,
    }

    private static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryFlags dwFlags);

        /// <summary>
        /// Declared with an ANSI string because GetProcAddress takes narrow procedure names;
        /// ThrowOnUnmappableChar makes a name that cannot be mapped throw instead of being best-fit
        /// converted.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule,
            [MarshalAs(UnmanagedType.LPStr)] string procName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        internal static extern IntPtr SetDefaultDllDirectories(LoadLibraryFlags dwFlags);

        [Flags]
        internal enum LoadLibraryFlags : uint
        {
            /// <summary>
            /// Matches the Win32 LOAD_LIBRARY_SEARCH_SYSTEM32 value, so DLLs are searched for only
            /// in System32.
            /// </summary>
            LoadLibrarySearchSystem32 = 0x00000800,
        }
    }
}
