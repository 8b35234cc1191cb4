/*
 * Records startup timings from a stopwatch that starts when the class is first used. Each
 * Countdown stores the milliseconds since the previous call, a star bar and a message. End appends
 * the total time, writes all records to a file under the log path when the registry LogFileLevel
 * is Debug or Verbose, logs the total and stops the stopwatch. All state is static and has no
 * locking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32;
using Serilog;
using Serilog.Events;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.UI.Application.Base
{
    public static class Profiler
    {
        private static readonly Stopwatch Stopwatch;
        private static readonly List<string> Records;
        private static readonly ILogger Logger;
        private static long _lastTimestamp;

        /// <summary>
        /// A static constructor runs on first access, so the first Countdown measures from roughly
        /// zero.
        /// </summary>
        static Profiler()
        {
            Stopwatch = new Stopwatch();
            Records = new List<string>();
            Logger = LoggerFactory.GetLogger(typeof(Profiler));

            Stopwatch.Start();
        }

        public static void Countdown(string message)
        {
            var elapsedMilliseconds = Stopwatch.ElapsedMilliseconds;
            var countdown = elapsedMilliseconds - _lastTimestamp;
            _lastTimestamp = elapsedMilliseconds;

            // One star per 100 ms, capped at seven: 350 ms gives "***\t350\tmsg" and 1200 ms gives
            // seven stars.
            var countdownStars = countdown / 100;
            var bars = new string('*', (int)Math.Min(countdownStars, 7));

            var record = $"{bars}\t{countdown}\t{message}";
            Records.Add(record);
        }

        public static void End()
        {
            var elapsed = Stopwatch.Elapsed;
            Records.Add($"\r\nTotal time: {elapsed}");

            if (IsDetailedInfo())
            {
                // Ticks make the file name distinct for each run.
                var ticks = DateTime.Now.Ticks;
                File.WriteAllLines(Path.Combine(ProductDefinitions.LogFilePath, $"UI.Startup.Info.{ticks}.txt"), Records);
            }

            Logger.Debug("UI start time: {TotalTime}", elapsed);
            Stopwatch.Stop();
        }

        private static bool IsDetailedInfo()
        {
            // A missing key returns null and fails the is test. Enum.TryParse also accepts numeric
            // strings, so "0" parses as Verbose and "1" as Debug.
            return Registry.GetValue(ProductDefinitions.RegKey, "LogFileLevel", string.Empty) is string value
                   && Enum.TryParse<LogEventLevel>(value, ignoreCase: true, out var logLevelValue)
                   && (logLevelValue == LogEventLevel.Debug || logLevelValue == LogEventLevel.Verbose);
        }
    }
}
