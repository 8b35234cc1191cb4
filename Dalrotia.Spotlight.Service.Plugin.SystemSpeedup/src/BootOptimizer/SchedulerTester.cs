/*
 * Uses a marker file in the session directory as a signal between the code that calls
 * MarkSchedulerWorks and the code that calls CheckIfSchedulerWorks. The marking side writes the
 * file, and the checking side polls for it up to MaxWait, deleting it once seen. Because the check
 * consumes the marker, every later check needs a new mark.
 */
using System;
using System.IO;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer
{
    [ExportEx(typeof(ISchedulerTester))]
    public class SchedulerTester : ISchedulerTester
    {
        private const string CheckSchedulerWorksFile = "scheduler.test";

        /// <summary>
        /// Total polling time for CheckIfSchedulerWorks; the poll interval is one sixtieth of it,
        /// so one second by default.
        /// </summary>
        public TimeSpan MaxWait { get; set; }  = TimeSpan.FromMinutes(1.0);

        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(SchedulerTester), Component.Scheduler);

        public SchedulerTester(IFileSystemBackend fileSystemBackend)
        {
            _fileSystemBackend = fileSystemBackend;
        }

        public void MarkSchedulerWorks()
        {
            try
            {
                string path = Path.Combine(UserModeHelper.FullSessionDir, CheckSchedulerWorksFile);
                // The session directory may not exist yet, and the write would fail without it.
                if (!_fileSystemBackend.DirectoryExists(UserModeHelper.FullSessionDir))
                    _fileSystemBackend.CreateDirectory(UserModeHelper.FullSessionDir);

                const int repeats = 5;
                // Up to five writes, 250 ms apart, are tried while WriteAllText returns false;
                // exceptions are logged and not rethrown.
                for (int i = 0; i < repeats; i++)
                {
                    if (_fileSystemBackend.WriteAllText(path, "1"))
                    break;
                    Thread.Sleep(250);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to write scheduler test file");
            }
        }

        public bool CheckIfSchedulerWorks()
        {
            _logger.Information("Check if scheduler works");
            string path = Path.Combine(UserModeHelper.FullSessionDir, CheckSchedulerWorksFile);
            var wait = MaxWait;
            // A MaxWait of zero gives a zero interval and skips the loop, so the check returns
            // false at once.
            var interval = TimeSpan.FromMilliseconds(MaxWait.TotalMilliseconds / 60);
            while (wait > TimeSpan.Zero)
            {
                if (_fileSystemBackend.FileExists(path))
                {
                    _logger.Debug("Scheduler check took {TotalSeconds} sec.", (MaxWait - wait).TotalSeconds);
                    try
                    {
                        // Deleting the marker makes sure a later check cannot pass on a stale
                        // file; a failed delete is logged, and the check still counts as passed.
                        _fileSystemBackend.DeleteFile(path);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Can't delete check scheduler file, error: {Message}", e.Message);
                    }

                    return true;
                }

                Thread.Sleep(interval);
                wait = wait.Add(-interval);
            }

            _logger.Error("Scheduler check failed!");
            return false;
        }
    }
}
