using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    /// <summary>
    /// Define a Luke Filewalker for Windows OS
    /// </summary>
    [ExportEx(typeof(ILukeFilewalker))]
    public class LukeFilewalker : ILukeFilewalker
    {
        private readonly IScanUtils _scanUtils;
        private readonly IImpersonate _impersonate;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LukeFilewalker>(Component.Service);

        public LukeFilewalker(IScanUtils scanUtils, IImpersonate impersonate)
        {
            _scanUtils = scanUtils;
            _impersonate = impersonate;
        }

        /// <summary>
        /// Start the Luke Filewalker with the profile parameter
        /// </summary>
        /// <param name="profile">the profile configuration to use</param>
        /// <param name="silent">flag to indicate if scan should be silent</param>
        /// <returns>pid of the process. Negative on error</returns>
        public int StartLukeFilewalker(string profile, bool silent)
        {
            try
            {
                var avScanPath = _scanUtils.GetAntivirusScanPath();
                var jobId = Guid.NewGuid().ToString("N");
                // Silent runs use GUI and exit mode 3 and are marked scheduled; interactive runs
                // use mode 1 and are marked user-triggered.
                var arguments = silent ? $"/CFG=\"{profile}\" /GUIMODE=3 /EXITMODE=3 /SCHEDULED /STARTSELF /JOBNAME=\"{jobId}\"" :
                    $"/CFG=\"{profile}\" /GUIMODE=1 /EXITMODE=1 /USERTRIGGERED /STARTSELF /JOBNAME=\"{jobId}\"";

                if (silent)
                {
                    _logger.Verbose("Starting Luke Filewalker in service session");

                    // When silent is true, the scan is performed in current session
                    var startedProcess = new Process()
                    {
                        StartInfo =
                        {
                            FileName = avScanPath,
                            Arguments = arguments,
                        },
                        EnableRaisingEvents = true
                    };
                    // Started directly, so the process runs in the service's own session, not the
                    // user's.
                    return startedProcess.Start() ? startedProcess.Id : -1;
                }
                else
                {
                    // Interactive scans must appear in the logged-on user's session to be visible.
                    var activeSessionId = _impersonate.GetActiveSessionId();

                    _logger.Verbose("Starting Luke Filewalker in session {SessionId}", activeSessionId);

                    // Falls back to session 0 when no active session id is available.
                    return _impersonate.StartInSessionAsCurrent(avScanPath, arguments, activeSessionId.ValueOr(0u), false);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Could not start luke filewalker: {Message}", ex.Message);
            }

            // -2 marks an exception, distinct from the -1 of a start that returned false.
            return -2;
        }

        /// <summary>
        /// Wait for the process with the corresponding pid to finish with a given timeout. 
        /// </summary>
        /// <param name="pid">process id</param>
        /// <param name="timeout">time to wait until false result</param>
        /// <returns>true if process is complete, false on timeout</returns>
        public bool WaitForLukeFilewalker(int pid, TimeSpan timeout)
        {
            // Polls once a second, so returns may lag the real exit by up to a second.
            var now = DateTime.Now;
            while (Process.GetProcesses().Any(p => p.Id == pid))
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // With TimeSpan.MaxValue this limit is never reached, so the loop ends only when
                // the process is gone.
                if ((DateTime.Now - now).TotalMilliseconds >= timeout.TotalMilliseconds)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
