/*
 * Prepares and watches a separate update-tracker process. UpdateTrackerCopy copies the tracker
 * executable and the Mixpanel assembly from the product folder into a new Tracker-GUID folder.
 * UpdateTrackerProcess wraps a running tracker's IProcess and reads its standard output. Its wait
 * ends when the tracker prints the ProcessFound sync line, when the process exits and the wrapper
 * disposes itself, or when the timeout passes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Updater.Installers;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Updater.Tracking
{
    [ExportEx(typeof(IUpdateTrackerCopy))]
    internal class UpdateTrackerCopy : IUpdateTrackerCopy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateTrackerCopy>();

        public FileInfo Create(string folderPath)
        {
            // The GUID suffix gives each call its own folder, so earlier copies are not
            // overwritten.
            if (!TryCreateDirectory(Path.Combine(folderPath, $"Tracker-{Guid.NewGuid()}"), out var directory))
                return null;

            // Select is lazy and All stops at the first false, so copying stops at the first
            // failed file. The tracker path is returned only when both copies succeed; otherwise
            // the result is null.
            return !new[] {ProductDefinitions.UpdaterTrackerFileName, "Dalrotia.Common.Mixpanel.dll"}
                       .Select(file => CopyFile(Path.Combine(ProductDefinitions.ProductFolder,
                                                             file),
                                                directory.FullName)).All(success => success)
                ? null
                : new FileInfo(Path.Combine(directory.FullName, ProductDefinitions.UpdaterTrackerFileName));
        }

        private bool TryCreateDirectory(string path, out DirectoryInfo directory)
        {
            directory = null;
            try
            {
                directory = Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to create directory {Directory}", path);
                return false;
            }
        }

        private bool CopyFile(string sourceFileName, string destFolderName)
        {
            string destFileName = Path.Combine(destFolderName, Path.GetFileName(sourceFileName));
            try
            {
                File.Copy(sourceFileName, destFileName, true);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e,
                              "Failed to copy file \"{SourceFileName}\" to \"{DestFileName}\".",
                              sourceFileName,
                              destFileName);
                return false;
            }
        }
    }

    internal sealed class UpdateTrackerProcess : IUpdateTrackerProcess
    {
        private readonly IProcess                  _process;
        /// <summary>
        /// Set by the ProcessFound line and also by Dispose, so a waiter wakes on either.
        /// </summary>
        private readonly ManualResetEventSlim      _resetEvent = new ManualResetEventSlim();
        private readonly ILogger                   _logger     = LoggerFactory.GetLogger<UpdateTrackerProcess>();
        private          bool                      _isDisposed;

        public UpdateTrackerProcess(IProcess process)
        {
            _process = Guard.NotNull(process, nameof(process));
            process.Exited += OnExited;
            process.OutputDataReceived += OnDataReceived;
            // Handlers are attached before BeginOutputReadLine so no early output line is missed.
            process.BeginOutputReadLine();
        }

        private bool HasExited
        {
            get
            {
                try
                {
                    return _process.HasExited;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Failed to check if the tracker process has exited");
                    // A failed HasExited query is treated as still running, so the caller goes on
                    // to wait.
                    return false;
                }
            }
        }

        public bool WaitForTrackedProcess(TimeSpan timeout)
        {
            if (_isDisposed || HasExited)
                return false;

            var success = TryWaitForEvent(timeout);

            // The output handler is detached after the first wait, so error lines printed later
            // are not logged.
            _process.OutputDataReceived -= OnDataReceived;

            // Example: the tracker prints ProcessFound within the timeout, giving true. If the
            // tracker exits instead, Dispose sets the event and Wait returns true, but _isDisposed
            // makes the result false. A timeout gives false.
            return success && !_isDisposed;
        }

        public void Dispose()
        {
            // Dispose can be reached both from OnExited and from the owner; the flag makes any
            // later call a no-op.
            if (_isDisposed)
                return;

            _isDisposed = true;

            _process.Exited -= OnExited;
            _process.OutputDataReceived -= OnDataReceived;
            _process.CancelOutputRead();
            _process.Dispose();

            // The event is set before disposal to release a thread blocked in
            // WaitForTrackedProcess. A wait that then touches the disposed event throws, and
            // TryWaitForEvent turns that into false.
            _resetEvent.Set();
            _resetEvent.Dispose();
        }

        private void OnExited(object sender, EventArgs args)
        {
            var level = _process.ExitCode == 0 ? LogEventLevel.Information : LogEventLevel.Error; 
            _logger.Write(level, "{Process} terminated with exit code {ExitCode}",
                           nameof(UpdateTrackerProcess),
                           _process.ExitCode);
            Dispose();
        }

        private void OnDataReceived(object sender, DataReceivedEventArgs args)
        {
            // A null line marks the end of the output stream.
            if (args.Data == null)
                return;

            if (args.Data.Equals("ProcessFound"))
            {
                _logger.Information("Tracker process sync message received");
                _resetEvent.Set();
            }
            if (args.Data.StartsWith("Error:"))
            {
                _logger.Error("Error received from UpdateTracker: {Error}", args.Data);
            }
        }

        private bool TryWaitForEvent(TimeSpan timeout)
        {
            try
            {
                return _resetEvent.Wait(timeout);
            }
            catch
            {
                return false;
            }
        }
    }
}
