using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Finds file lockers through the Windows Restart Manager.
    /// </summary>
    public static class ProcessUtils
    {
        private const int ErrorMoreData = 234;

        /// <summary>
        /// Gets a list of Process objects, for any processes that are locking the
        /// file at given path.
        /// </summary>
        public static List<Process> GetProcessesLockingFile(string path)
        {
            // A fresh GUID gives each call its own Restart Manager session key.
            var strSessionKey = Guid.NewGuid().ToString();

            uint handle;
            var result = Win32Process.RmStartSession(out handle, 0, strSessionKey);
            if (result != 0)
            {
                throw new Exception("Could not begin restart session.  Unable to determine file locker.");
            }

            try
            {
                // The first RmGetList call passes zero capacity, only to learn how many entries
                // are needed.
                uint pnProcInfo = 0, lpdwRebootReasons = 0;
                var resources = new[] { path };

                result = Win32Process.RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                if (result != 0)
                {
                    throw new Exception("Could not register resource.");
                }

                //Note: there's a race condition here -- the first call to RmGetList() returns
                //      the total number of process. However, when we call RmGetList() again to get
                //      the actual processes this number may have increased.
                result = Win32Process.RmGetList(handle, out var pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                // ERROR_MORE_DATA (234) is the expected reply when at least one process holds the
                // file. A result of 0 means none do.
                if (result == ErrorMoreData)
                {
                    // Create an array to store the process results
                    return EnumerateProcesses(pnProcInfoNeeded, handle, lpdwRebootReasons);
                }

                if (result != 0)
                {
                    throw new Exception(
                        "Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                // The session is ended on every path, including when EnumerateProcesses has
                // already returned.
                Win32Process.RmEndSession(handle);
            }

            // Reached only when RmGetList returned 0, meaning no process holds the file.
            return new List<Process>();
        }

        private static string GetProcessFileName(Process process)
        {
            var filepath = string.Empty;

            try
            {
                filepath = process.MainModule.FileName;
            }
            catch (Win32Exception)
            {
                // 32/64 mishap
            }
            catch (InvalidOperationException)
            {
            }
            catch (NotSupportedException)
            {
                // 64bit process
            }

            return filepath;
        }

        private static List<Process> EnumerateProcesses(uint pnProcInfoNeeded, uint handle, uint rebootReasons)
        {
            var processes = new List<Process>();

            var processInfo = new Win32Process.RmProcessInfo[pnProcInfoNeeded];
            // On input this is the array capacity; after the call it holds the number of entries
            // actually filled.
            uint pnProcInfo = pnProcInfoNeeded;

            // If more lockers appear than the array holds, this second call fails and throws.
            if (Win32Process.RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo,
                    ref rebootReasons) != 0)
            {
                throw new Exception("Could not list processes locking resource.");
            }

            for (var i = 0; i < pnProcInfo; i++)
            {
                try
                {
                    // A process that exits between listing and lookup makes GetProcessById throw
                    // ArgumentException, and it is skipped.
                    processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                }
                catch (ArgumentException)
                {
                    /* the process is not running */
                }
            }

            return processes;
        }
    }
}
