/*
 * Runs Defrag.exe for one drive letter as a hidden child process, first from SysNative on 64-bit
 * Windows or from System32 otherwise. If that attempt fails, it retries once with WOW64 file
 * system redirection turned off. Success means the process started and exited within the
 * five-minute timeout; its exit code is not read.
 */
using System;
using System.Diagnostics;
using System.IO;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.Backend
{
    public interface IWinDefragBackend
    {
        /// <summary>
        /// return true on success otherwise false
        /// </summary>
        bool RunWinDefragTrim(char drive);
    }

    [ExportEx(typeof(IWinDefragBackend))]
    public class WinDefragBackend : IWinDefragBackend
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(WinDefragBackend), Component.Service);

        /// <summary>
        /// 300,000 ms, the five minutes passed to WaitForExit.
        /// </summary>
        private readonly int _trimProcessTimeout = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
        public bool RunWinDefragTrim(char drive)
        {
            var windir = Environment.ExpandEnvironmentVariables("%windir%");
            // SysNative lets a 32-bit process on 64-bit Windows reach the real System32 instead of
            // the redirected SysWOW64.
            var system32Dir = Environment.Is64BitOperatingSystem
                ? Path.Combine(windir, "SysNative")
                : Path.Combine(windir, "System32");

            //try to run the 'Defrag.exe' on the supposed path
            if (ExecuteWinDefragTrim(system32Dir, drive))
            {
                return true;
            }

            //if the process didn't run, use disabling 'Wow64 file system redirection' as backup plan
            IntPtr oldWow64Value = default(IntPtr);
            // Redirection is switched off only when this call succeeds, and it is restored right
            // after the retry, whether or not the retry worked.
            if (Win32Wow64.Wow64DisableWow64FsRedirection(ref oldWow64Value))
            {
                //try to run the process once again
                var success = ExecuteWinDefragTrim(system32Dir, drive);

                //enabling the 'Wow64 file system redirection'
                Win32Wow64.Wow64RevertWow64FsRedirection(oldWow64Value);
                if (success)
                {
                    return true;
                }
            }

            return false;
        }

        private bool ExecuteWinDefragTrim(string system32Dir, char drive)
        {
            var defragPath = Path.Combine(system32Dir, "Defrag.exe");
            if (!File.Exists(defragPath))
            {
                _logger.Verbose("RunWinDefragTrim 64 not found");
                return false;
            }

            // For drive 'C' the arguments become "C: /o /u /v /l /h". No shell and no window are
            // used, so the full path built above is what starts.
            var proc = new Process
            {
                StartInfo =
                {
                    FileName = defragPath,
                    Arguments = drive + ": /o /u /v /l /h",
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            try
            {
                using (proc)
                {
                    proc.Start();
                    // A timeout returns false; an exit within the time returns true. An exception
                    // from Start is logged at Verbose level and yields false.
                    if (!proc.WaitForExit(_trimProcessTimeout))
                    {
                        _logger.Error("Exceeded timeout waiting for RunWinDefragTrim to finish");
                        return false;
                    }
                }
                _logger.Verbose("RunWinDefragTrim done");
                return true;
            }
            catch (Exception e)
            {
                _logger.Verbose("RunWinDefragTrim failed @ {Message}", e.Message);
            }
            return false;
        }
    };
}
