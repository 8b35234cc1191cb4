/*
 * Finds a running process by the full path of its main module, and reads its exit code or handle
 * without letting exceptions escape. GetProcessByMainModulePath polls by file name, filters the
 * candidates on their exact path, and gives up after a timeout. The process or null it returns is
 * what TryGetExitCode and TryGetSafeHandle accept, and both of them handle null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Dalrotia.Spotlight.Common.UpdateTracker.Utils
{
    internal class ProcessHelper
    {
        private readonly Logger _logger;

        public ProcessHelper(Logger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Process.GetProcessesByName only compares names, so for C:\App\Foo.exe it searches for
        /// Foo and then keeps only matches whose main module is that exact path. Returns null when
        /// the deadline passes.
        /// </summary>
        public Process GetProcessByMainModulePath(string mainModulePath, TimeSpan checkInterval, TimeSpan timeout)
        {
            var processName = Path.GetFileNameWithoutExtension(mainModulePath);
            var fullPath = Path.GetFullPath(mainModulePath);
            var processTimeout = DateTime.UtcNow + timeout;
            Process process = null;

            _logger.Info($"Waiting for process {processName} with a main module path {mainModulePath}");

            // The deadline is checked only after each sleep, so the wait can overrun the timeout
            // by up to one checkInterval.
            while (process == null && DateTime.UtcNow < processTimeout)
            {
                process = Process.GetProcessesByName(processName)
                    .FirstOrDefault(proc => HasFullPath(proc, fullPath));

                if (process == null)
                {
                    Thread.Sleep(checkInterval);
                }
            }
            return process;
        }

        public int? TryGetExitCode(Process process)
        {
            try
            {
                // Returns null for a null process and also when ExitCode throws, for example while
                // the process is still running.
                return process?.ExitCode;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to get exit code from update process");
                return null;
            }
        }

        public bool TryGetSafeHandle(Process process, out SafeHandle handle)
        {
            try
            {
                handle = process?.SafeHandle;
            }
            catch (Exception exception)
            {
                //The process could have already been terminated at that point, which is not really a problem
                _logger.Warn(exception, "Could not get SafeHandle of the process. The process could have already been terminated.");
                handle = null;
            }

            return handle != null;
        }

        private static bool HasFullPath(Process process, string fullPath)
        {
            try
            {
                // Dispose is not needed
                var other = process.MainModule?.FileName;
                // Case is ignored when comparing paths, and a null FileName never equals the full
                // path.
                return string.Equals(fullPath, other, StringComparison.CurrentCultureIgnoreCase);
            }
            catch
            {
                // The process exited but is still running as a zombie process
                return false;
            }
        }
    }
}
