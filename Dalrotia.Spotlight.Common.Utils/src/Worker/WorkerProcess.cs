/*
 * Wraps one worker process: Start hooks its events, starts it through a signature-checking
 * starter, and begins reading standard output. Output lines and exit are re-raised with this
 * object as sender. The started flag gates writing and killing and is reset by the exit handler,
 * so after an exit Start can run again on the same process object.
 */
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using System;
using System.Diagnostics;
using IProcess = Dalrotia.Spotlight.Common.Interface.IProcess;

namespace Dalrotia.Spotlight.Common.Utils.Worker
{
    internal sealed class WorkerProcess : IWorkerProcess
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WorkerProcess>(Component.Default);
        private readonly object _locker = new object();

        private readonly IProcess _process;
        private readonly IProcessStarter _processStarter;
        private bool _isStarted;

        public WorkerProcess(IProcessStarter processStarter, IProcess process)
        {
            _processStarter = processStarter;
            _process = Guard.NotNull(process, nameof(process));
        }

        public event EventHandler Exited;
        public event DataReceivedEventHandler OutputDataReceived;

        /// <summary>
        /// Null when querying the process throws, so callers comparing with false skip the kill.
        /// </summary>
        private bool? HasExited
        {
            get
            {
                try
                {
                    return _process.HasExited;
                }
                catch (Exception e)
                {
                    _logger.Warning("Cannot get process.HasExited. Error: {Message}", e.Message);
                    return null;
                }
            }
        }

        public ProcessStartResult Start()
        {
            lock (_locker)
            {
                if (_isStarted)
                {
                    _logger.Error("Cannot start already running worker process");
                    return ProcessStartResult.ExecutionFailed;
                }

                // Handlers are attached before starting so an exit right after start is still
                // observed.
                _process.OutputDataReceived += OnOutputDataReceived;
                _process.Exited += OnExited;

                var result = _processStarter.StartSigned(_process);

                _isStarted = result == ProcessStartResult.Succeeded;
                if (_isStarted)
                {
                    _logger.Information("Worker process started");
                    // Asynchronous reading must begin after a successful start; without it
                    // OutputDataReceived never fires.
                    _process.BeginOutputReadLine();
                }
                else
                {
                    _logger.Error("Failed to start worker process. Result is {Result}", result);
                    // On failure the handlers are detached again so a later Start does not attach
                    // them twice.
                    _process.OutputDataReceived -= OnOutputDataReceived;
                    _process.Exited -= OnExited;
                }

                return result;
            }
        }

        /// <summary>
        /// Wait for the associated process to exit
        /// </summary>
        public ProcessStartResult StartAndWaitForExit()
        {
            var result = Start();
            if (result != ProcessStartResult.Succeeded)
            {
                return result;
            }

            try
            {
                // Blocks until exit; the Exited handler resets the started state.
                _process.WaitForExit();
                return ProcessStartResult.Succeeded;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to wait for worker process");
                return ProcessStartResult.ExecutionFailed;
            }
        }

        public void WriteToStandardInput(string msg)
        {
            if (!_isStarted)
            {
                _logger.Warning("No process exists to write to standard input.");
                return;
            }

            // Flushing sends each line to the worker at once.
            _process.StandardInput.WriteLine(msg);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Kills the worker process when it was started and still runs.
        /// </summary>
        public void Terminate()
        {
            // Does nothing when never started, already exited, or exit state unreadable.
            if (_isStarted && HasExited == false)
            {
                _logger.Information("Terminating worker process");
                _process.Kill();
            }
        }

        public void Dispose()
        {
            _process.Dispose();
        }

        private void OnExited(object sender, EventArgs e)
        {
            // Clearing the flag and detaching handlers here matches the failed-start path, so a
            // retry attaches each handler once.
            _isStarted = false;
            _process.OutputDataReceived -= OnOutputDataReceived;
            _process.Exited -= OnExited;
            _logger.Information("Worker process exited.");
            Exited?.Invoke(this, e);
        }

        private void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            OutputDataReceived?.Invoke(this, e);
        }
    }
}
