/*
 * Writes timestamped log lines to a file named after the current process. Messages at Err or Ftl
 * also go to a StandardOutputMessenger built with this logger. If the folder is blank, or creating
 * it or opening the file fails, _hasFailed stays true. In that case messages still reach the
 * messenger but none are written to the file. Every Write flushes straight away, and Dispose
 * closes the writer and the stream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Dalrotia.Common.Mixpanel.Logging;

namespace Dalrotia.Spotlight.Common.UpdateTracker.Utils
{
    internal sealed class Logger : ILogger, IDisposable
    {
        /// <summary>
        /// The declaration order matters: Write uses level &gt;= Err to pick Err and Ftl for the
        /// messenger.
        /// </summary>
        private enum LogLevel
        {
            Dbg,
            Inf,
            Wrn,
            Err,
            Ftl
        }

        private readonly FileStream? _fileStream;
        private readonly StreamWriter? _writer;
        private readonly StandardOutputMessenger _outputMessenger;
        /// <summary>
        /// Starts true and is cleared only at the end of a successful constructor, so any early
        /// return leaves file output turned off.
        /// </summary>
        private readonly bool _hasFailed = true;

        public Logger(string logFolderPath)
        {
            // Created before any early return, so error reporting works even when no log file can
            // be opened.
            _outputMessenger = new(this);

            if (string.IsNullOrWhiteSpace(logFolderPath))
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(logFolderPath);
            }
            catch
            {
                return;
            }

            // The name uses local time to the second, as day, month, year, hour, minute, second.
            // Two processes with the same name starting in the same second would open the same
            // file, and FileMode.Create truncates it.
            var filename = $"{Process.GetCurrentProcess().ProcessName}-{DateTime.Now:ddMMyyyyHHmmss}.log";
            try
            {
                // FileShare.Read lets other processes read the log while it is being written.
                _fileStream = File.Open(Path.Combine(logFolderPath, filename), FileMode.Create, FileAccess.Write, FileShare.Read);
                _writer = new StreamWriter(_fileStream);
            }
            catch
            {
                return;
            }

            _hasFailed = false;
        }

        public string Name => "UpdateTracker";

        public void Debug(string message)
        {
            Write(LogLevel.Dbg, message);
        }

        public void Debug(string message, params object[] args)
        {
            Debug(string.Format(message, args));
        }

        public void Info(string message)
        {
            Write(LogLevel.Inf, message);
        }

        public void Info(string message, params object[] args)
        {
            Info(string.Format(message, args));
        }

        public void Warn(string message)
        {
            Write(LogLevel.Wrn, message);
        }

        public void Warn(string message, params object[] args)
        {
            Warn(string.Format(message, args));
        }

        public void Warn(Exception? ex, string message)
        {
            WriteException(LogLevel.Wrn, ex, message);
        }

        public void Warn(Exception? ex, string message, params object[] args)
        {
            Warn(ex, string.Format(message, args));
        }

        /// <summary>
        /// The message is always passed through string.Format, even with no arguments, so literal
        /// braces must be doubled.
        /// </summary>
        public void Error(string message, params object[] args)
        {
            Write(LogLevel.Err, string.Format(message, args));
        }

        public void Error(Exception? ex, string message)
        {
            WriteException(LogLevel.Err, ex, message);
        }

        public void Error(Exception? ex, string message, params object[] args)
        {
            WriteException(LogLevel.Err, ex, string.Format(message, args));
        }

        public void Fatal(string message)
        {
            Write(LogLevel.Ftl, message);
        }

        public void Fatal(string message, params object[] args)
        {
            Fatal(string.Format(message, args));
        }

        public void Fatal(Exception? ex, string message)
        {
            WriteException(LogLevel.Ftl, ex, message);
        }

        public void Fatal(Exception? ex, string message, params object[] args)
        {
            Fatal(ex, string.Format(message, args));
        }

        public void Dispose()
        {
            _writer?.Dispose();
            _fileStream?.Dispose();
        }

        private void WriteException(LogLevel level, Exception? ex, string message)
        {
            // A null exception writes the message alone. Otherwise the exception's ToString is
            // appended, which usually includes its stack trace.
            Write(level, ex == null
                ? message
                : $"{message} Exception: {ex}");
        }

        private void Write(LogLevel level, string message)
        {
            if (level >= LogLevel.Err)
            {
                // Sent before the _hasFailed check, so errors reach the messenger whether or not
                // the file could be opened.
                _outputMessenger.ReportError(message);
            }

            if (_hasFailed)
            {
                return;
            }

            // Line timestamps are in UTC, while the file name uses local time. Process and managed
            // thread ids are included so lines from concurrent writers can be told apart.
            message = $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff} " +
                      $"[{level.ToString().ToUpper()}] " +
                      $"[{Process.GetCurrentProcess().Id}] " +
                      $"[{Thread.CurrentThread.ManagedThreadId}] " +
                      message;

            try
            {
                _writer.WriteLine(message);
                // Flushing after each line keeps the file up to date if the process ends without
                // Dispose.
                _writer.Flush();
            }
            catch (Exception e)
            {
                // A write failure is echoed to the console and then rethrown, so the caller of the
                // logging method sees the exception.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
