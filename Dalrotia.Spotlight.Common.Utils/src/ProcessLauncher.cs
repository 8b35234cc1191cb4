/*
 * Starts external programs through System.Diagnostics.Process and reports failure by return value
 * instead of by exception. StartProcess builds a ProcessStartInfo and hands back the started
 * Process, or null when the start throws; StartProcessAndWait starts a process with no window,
 * waits up to a timeout and returns its exit code or a caller-chosen fallback. Both log the
 * command and arguments before starting and send failures to the shared static Logger.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class ProcessLauncher
    {
        public static Process StartProcess(string command)
        {
            // Shortcut with no arguments, shell execute on and a window allowed.
            return StartProcess(command, string.Empty, true, false);
        }

        /// <summary>
        /// Returns null when starting throws: a Win32Exception, such as a missing file, is logged
        /// as a warning with only its message, and any other exception as an error with its stack.
        /// Process.Start can also return null when no new process is started.
        /// </summary>
        public static Process StartProcess(string command, string args, bool useShellExecute,
            bool noWindow = false)
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = args,
                    UseShellExecute = useShellExecute,
                    CreateNoWindow = noWindow
                };
                Logger.Information("Starting command ({Command} | {Args})", command, args);
                return Process.Start(startInfo);
            }
            catch (Win32Exception e)
            {
                Logger.Warning("Couldn't start command ({Command} | {Args}) because {Message}", command, args, e.Message);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Couldn't start command ({Command} | {Args})", command, args);
            }

            return null;
        }

        public static int StartProcessAndWait(string command, string args, bool useShellExecute)
        {
            // A timeout of -1 ms means WaitForExit waits forever, so this overload returns the
            // real exit code unless starting fails.
            return StartProcessAndWait(command, args, useShellExecute, TimeSpan.FromMilliseconds(-1), -1);
        }

        public static int StartProcessAndWait(string command, string args, bool useShellExecute, TimeSpan timeout,
            int fallbackExitCode = -1)
        {
            try
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = command,
                        Arguments = args,
                        CreateNoWindow = true,
                        UseShellExecute = useShellExecute
                    }
                };

                Logger.Information("Starting command ({Command} | {Args})", command, args);
                process.Start();
                // The timeout is converted to whole milliseconds, so 30 seconds becomes 30000. If
                // the wait runs out, the child keeps running and the fallback code is returned
                // instead of an exit code.
                return process.WaitForExit((int)timeout.TotalMilliseconds)
                    ? process.ExitCode
                    : fallbackExitCode;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Couldn't start and wait for command ({Command} | {Args} | {UseShellExecute})",
                    command, args, useShellExecute);
            }

            // Reached only after an exception, so start failures and timeouts give the same
            // fallback value.
            return fallbackExitCode;
        }

        private static readonly ILogger Logger =
            LoggerFactory.GetLogger(typeof(ProcessLauncher), Logging.Component.Default);
    }
}
