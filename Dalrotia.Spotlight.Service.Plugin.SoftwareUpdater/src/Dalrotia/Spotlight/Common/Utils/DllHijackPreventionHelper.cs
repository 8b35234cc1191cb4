/*
 * Restricts where the process looks for DLLs it loads later, so that by default only the Windows
 * system directory is searched. It loads kernel32.dll by full path from the system directory and
 * looks up SetDefaultDllDirectories there; if found, it calls it with the System32-only flag. A
 * failure to load kernel32 or to apply the setting is written to the event log under the process
 * name and ends the process with ExitCode.ApiCallFailed. A missing export is only logged as a
 * warning, and the process keeps the default search order.
 */
namespace Dalrotia.Spotlight.Common.Utils
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.InteropServices;

	#region Using Directives

	#endregion

	internal static class DllHijackPreventionHelper
	{
		#region NativeMethods

        private static class NativeMethods
        {
            [Flags]
            internal enum LoadLibraryFlags : uint
            {
                None = 0,
                /// <summary>
                /// Flag passed to SetDefaultDllDirectories that limits the default DLL search to
                /// the system directory.
                /// </summary>
                LoadLibrarySearchSystem32 = 2048,
            }

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryEx")]
            internal static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryFlags dwFlags);

            [DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi, SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, ThrowOnUnmappableChar = true, BestFitMapping = false)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.Winapi)]
            internal static extern IntPtr SetDefaultDllDirectories(LoadLibraryFlags dwFlags);
        }

		#endregion

		/// <summary>
		/// Process exit code used whenever a required native call fails.
		/// </summary>
		internal enum ExitCode
		{
			ApiCallFailed = -43,
		}


		#region Methods

		public static void PreventDllHijacking()
		{
			var kernel32 = NativeMethods.LoadLibraryEx(Path.Combine(Environment.SystemDirectory, "kernel32.dll"),
				IntPtr.Zero, NativeMethods.LoadLibraryFlags.None);
			// If kernel32 fails, everything else will necessarily fail as well
			// Meaning we may as well exit, but we absolutely must be sure that the DLL has been loaded (otherwise getting the proc address will fail)
			if(kernel32 == IntPtr.Zero)
			{
				var hr = Marshal.GetLastWin32Error();
				EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
					$"Error loading kernel32.dll: {hr}", EventLogEntryType.Error);
				Environment.Exit((int)ExitCode.ApiCallFailed);
			}

			// The last error is read right after GetProcAddress, before any other call can
			// overwrite it, so the warning below reports why the lookup failed.
			var p = NativeMethods.GetProcAddress(kernel32, "SetDefaultDllDirectories");
			var error = Marshal.GetLastWin32Error();

			if (p != IntPtr.Zero)
			{
				// The native function returns a BOOL, so a zero result means the call failed.
				if(NativeMethods.SetDefaultDllDirectories(NativeMethods.LoadLibraryFlags.LoadLibrarySearchSystem32) == IntPtr.Zero)
				{
					var hr = Marshal.GetLastWin32Error();
					EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, $"Unable to SetDefaultDllDirectories: {hr}", EventLogEntryType.Error);
					Environment.Exit((int)ExitCode.ApiCallFailed);
				}
			}
			else
			{
				EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName,
					$"Unable get address of SetDefaultDllDirectories: {error}", EventLogEntryType.Warning);
			}
		}

		#endregion
	}
}
