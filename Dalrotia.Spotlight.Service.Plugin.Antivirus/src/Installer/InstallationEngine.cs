using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Installer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    /// <summary>
    /// Runs one endpoint protection installation at a time on the thread pool and reports its
    /// progress and the statuses the installation pages show. Before the first run the status says
    /// whether the toolkit is already installed.
    /// </summary>
    [ExportEx(typeof(IInstallationEngine))]
    internal sealed class InstallationEngine : IInstallationEngine
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<InstallationEngine>(Component.Antivirus);
        private readonly IEndpointProtectionInstaller _installer;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ITaskRunner _taskRunner;
        private readonly object _lock = new object();
        private CancellationTokenSource _cancel;
        private InstallationProgress? _progress;
        private InstallationStatus? _status;
        private int _blocks;

        public InstallationEngine(IEndpointProtectionInstaller installer, IEndpointProtectionInfo endpointProtectionInfo, ITaskRunner taskRunner)
        {
            _installer = installer;
            _endpointProtectionInfo = endpointProtectionInfo;
            _taskRunner = taskRunner;
        }

        public event EventHandler<InstallationProgress> ProgressChanged;

        public event EventHandler<InstallationStatus> StatusChanged;

        public InstallationStatus Status
        {
            get => _status ?? (_endpointProtectionInfo.IsProtectionSdkInstalled ? InstallationStatus.Installed : InstallationStatus.NotStarted);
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

        public InstallationProgress? CurrentProgress
        {
            get => _progress;
            private set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;

                // Progress is sent only while installing; the reset in Start comes before the
                // status changes and is only stored.
                if (value != null && Status == InstallationStatus.InProgress)
                {
                    ProgressChanged?.Invoke(this, value.Value);
                }
            }
        }

        /// <summary>
        /// Throws while an installation runs or while installation is blocked.
        /// </summary>
        public void Start(InstallationReason reason)
        {
            CancellationTokenSource cancel;
            lock (_lock)
            {
                if (Status == InstallationStatus.InProgress || _blocks > 0)
                {
                    throw new InvalidOperationException($"Cannot start installation. Current status is: {Status}, blocked: {_blocks > 0}");
                }

                CurrentProgress = new InstallationProgress(0, InstallationProgressStep.Downloading);
                Status = InstallationStatus.InProgress;
                _cancel = cancel = new CancellationTokenSource();
            }

            _taskRunner.StartOnThreadPoolThread(() => InstallAsync(reason, cancel));
        }

        public void Cancel()
        {
            lock (_lock)
            {
                _cancel?.Cancel();
            }
        }

        /// <summary>
        /// Blocking fails while an installation runs; each block keeps Start refused until its
        /// UnblockInstallation.
        /// </summary>
        public bool TryBlockInstallation()
        {
            lock (_lock)
            {
                if (Status == InstallationStatus.InProgress)
                {
                    return false;
                }

                _blocks++;
                return true;
            }
        }

        public void UnblockInstallation()
        {
            lock (_lock)
            {
                if (_blocks > 0)
                {
                    _blocks--;
                }
            }
        }

        public void Dispose()
        {
            _cancel?.Dispose();
        }

        private async Task InstallAsync(InstallationReason reason, CancellationTokenSource cancel)
        {
            try
            {
                var result = await _installer.InstallAsync(new ProgressHandler(progress => CurrentProgress = progress), cancel.Token, reason);
                _logger.Information("Endpoint protection installation result: {Result}", result);

                CurrentProgress = new InstallationProgress(100, InstallationProgressStep.Completed);
                Status = ConvertToStatus(result);
            }
            catch (OperationCanceledException exception)
            {
                _logger.Warning(exception, "Installation cancelled");
                Status = InstallationStatus.NotStarted;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Installation failed");
                Status = InstallationStatus.Error;
            }
            finally
            {
                // Only this run's source is released; a run started from a status handler keeps its own.
                lock (_lock)
                {
                    cancel.Dispose();
                    if (_cancel == cancel)
                    {
                        _cancel = null;
                    }
                }
            }
        }

        private static InstallationStatus ConvertToStatus(InstallationResult result)
        {
            switch (result)
            {
                case InstallationResult.Success:
                    return InstallationStatus.Success;
                case InstallationResult.AlreadyInstalled:
                    return InstallationStatus.Installed;
                case InstallationResult.SuccessRestartRequired:
                case InstallationResult.Restarting:
                    return InstallationStatus.RestartRequired;
                case InstallationResult.ErrorRestartRequired:
                    return InstallationStatus.ReinstallationRequired;
                case InstallationResult.DownloadFailed:
                    return InstallationStatus.DownloadFailed;
                case InstallationResult.Cancelled:
                    return InstallationStatus.NotStarted;
                default:
                    return InstallationStatus.Error;
            }
        }
    }
}
