/*
 * Runs one background installation of the secure browser at a time and publishes its state as a
 * status and a progress value. Start checks that the current status allows a new run, sets
 * progress to zero and the status to Installing, and creates a fresh cancellation source. It then
 * hands InstallAsync to the task runner. InstallAsync gives the installer a progress callback and
 * that source's token, then maps the result or exception to a final status. Both properties raise
 * their events only when the stored value changes, and progress events fire only while the status
 * is Installing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Installer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SecureBrowser.Installer
{
    public interface ISecureBrowserInstallEngine : IDisposable
    {
        event EventHandler<InstallationProgress> ProgressChanged;
        event EventHandler<InstallationStatus> StatusChanged;

        InstallationStatus Status { get; }
        InstallationProgress? CurrentProgress { get; }

        void Start(bool setAsDefaultBrowser, RunSource runSource);
    }

    [ExportEx(typeof(ISecureBrowserInstallEngine))]
    class SecureBrowserInstallEngine : ISecureBrowserInstallEngine
    {
        #pragma warning disable 67
        public event EventHandler<InstallationProgress> ProgressChanged;
        public event EventHandler<InstallationStatus> StatusChanged;
        #pragma warning restore 67

        readonly ILogger _logger;
        readonly ISecureBrowserInstaller _secureBrowserInstaller;
        readonly ITaskRunner _taskRunner;
        readonly InstallationStatus[] _restartableStates;
        CancellationTokenSource _cancel;
        ProgressHandler _progressHandler;
        InstallationProgress? _progress;
        InstallationStatus? _status;

        public SecureBrowserInstallEngine(ISecureBrowserInstaller secureBrowserInstaller, ITaskRunner taskRunner)
        {
            _logger = Common.Utils.Logging.LoggerFactory.GetLogger<SecureBrowserInstallEngine>();
            _secureBrowserInstaller = secureBrowserInstaller;
            _taskRunner = taskRunner;
            // A run starts before the first one, after a failure or after a cancellation; while
            // installing or once installed it does not.
            _restartableStates = new[] { InstallationStatus.NotInstalled, InstallationStatus.Failed, InstallationStatus.Cancelled };
        }

        public InstallationProgress? CurrentProgress
        {
            get => _progress;
            // Stores every new value but raises ProgressChanged only for a non-null value while
            // the status is Installing, so the final 100% value set after the run is kept for
            // readers without an event.
            private set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;

                if(value != null && Status == InstallationStatus.Installing)
                {
                    ProgressChanged?.Invoke(this, value.Value);
                }
            }
        }

        public InstallationStatus Status
        {
            // With no status stored yet this reads as NotInstalled, so the first Start is allowed.
            get => _status ?? InstallationStatus.NotInstalled;
            private set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                StatusChanged?.Invoke(this, value);
            }
        }
        
        public void Start(bool setAsDefaultBrowser, RunSource runSource)
        {
            ThrowIfAlreadyRunning();

            // Progress is set before the status, so this 0% Downloading value is stored but raises
            // no event, because the status cannot be Installing yet; the StatusChanged event that
            // follows announces the run.
            CurrentProgress = new InstallationProgress(0, InstallationProgressStep.Downloading);
            Status = InstallationStatus.Installing;

            _cancel = new CancellationTokenSource();

            _taskRunner.StartOnThreadPoolThread(() => InstallAsync(setAsDefaultBrowser, runSource));
        }

        public void Dispose()
        {
            _cancel?.Dispose();
        }

        async Task InstallAsync(bool setAsDefaultBrowser, RunSource runSource)
        {
            // The source is captured once, so a later Start that replaces the field does not
            // change which token this run uses or which source it disposes.
            var cancel = _cancel;
            try
            {
                _progressHandler = new ProgressHandler(progress =>
                {
                    CurrentProgress = progress;
                });

                var result = await _secureBrowserInstaller.InstallAsync(_progressHandler, setAsDefaultBrowser, runSource, cancel.Token);

                // Reached only when the installer returns; a result such as RebootRequired still
                // ends at 100% Completed before being mapped to a status.
                CurrentProgress = new InstallationProgress(100, InstallationProgressStep.Completed);
                Status = ConvertToStatus(result);
            }
            catch (OperationCanceledException exception)
            {
                _logger.Warning(exception, "Installation cancelled");
                // A cancellation thrown as an exception leaves the status at NotInstalled, which
                // Start accepts for a new run.
                Status = InstallationStatus.NotInstalled;
            }
            catch(Exception exception)
            {
                _logger.Error(exception, "Installation failed");
                Status = InstallationStatus.Failed;
            }
            finally
            {
                cancel?.Dispose();
                // Clears the field only if it still holds this run's source, leaving alone any
                // source a newer Start has already stored.
                Interlocked.CompareExchange(ref _cancel, null, cancel);
            }
        }

        void ThrowIfAlreadyRunning()
        {
            var status = Status;
            if (_restartableStates.Contains(status))
            {
                return;
            }

            throw new InvalidOperationException($"Cannot start installation. Current status is: {status}");
        }

        /// <summary>
        /// Example: an installer exit code of 2 arrives here as RebootRequired and, like every
        /// result besides Success and Cancellation, becomes Failed.
        /// </summary>
        InstallationStatus ConvertToStatus(InstallationResult result)
        {
            switch (result)
            {
                case InstallationResult.Success:
                    return InstallationStatus.Installed;

                case InstallationResult.Cancellation:
                    return InstallationStatus.Cancelled;
                
                default:
                    return InstallationStatus.Failed;
            }
        }
    }
}
