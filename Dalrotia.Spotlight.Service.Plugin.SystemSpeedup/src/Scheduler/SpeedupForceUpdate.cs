/*
 * Forces an update of an installed System Speedup that is older than RequiredVersion. CanExecute
 * decides whether an update is due: it checks that the application is installed, reads and parses
 * the installed version, and confirms SHA2 support. Execute then hands the download-and-run work
 * to a thread-pool task and returns at once. That task downloads the installer into a temp
 * subfolder and launches it with silent setup switches. Failures are only logged, so the
 * scheduler's result shows only that the work was queued.
 */
using System;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor))]
    public class SpeedupForceUpdate : ISchedulerExecutor
    {
        private const string DownloadUrl = "https://download.example/download/speedup-windows/system_speedup.exe";

        /// <summary>
        /// System.Version compares component by component, so an installed 6.3 counts as older
        /// because its minor part 3 is less than 21.
        /// </summary>
        private static readonly Version RequiredVersion = new Version(6, 21);

        private readonly IDeviceOptimization _deviceOptimization;
        private readonly IFileDownloader _fileDownloader;
        private readonly IProcessStarter _processStarter;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly ITaskRunner _taskRunner;
        private readonly ISha2Encryption _sha2Encryption;

        private readonly ILogger _logger = LoggerFactory.GetLogger<SpeedupForceUpdate>(Component.Scheduler);

        /// <summary>
        /// Looks up this executor's identifier in the shared Definitions table by its TaskExecutor
        /// key.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.SpeedupForceUpdate];

        public SpeedupForceUpdate(IDeviceOptimization deviceOptimization, IFileDownloader fileDownloader,
            IProcessStarter processStarter, IFileSystemBackend fileSystemBackend, ITaskRunner taskRunner,
            ISha2Encryption sha2Encryption)
        {
            _deviceOptimization = deviceOptimization;
            _fileDownloader = fileDownloader;
            _processStarter = processStarter;
            _fileSystemBackend = fileSystemBackend;
            _taskRunner = taskRunner;
            _sha2Encryption = sha2Encryption;
        }

        /// <summary>
        /// Ignores mode and arguments; the job is runnable exactly when SpeedupNeedsUpdate returns
        /// true.
        /// </summary>
        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return SpeedupNeedsUpdate();
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            // The task is not awaited, so Execute returns true even if the download or launch
            // later fails.
            _taskRunner.StartOnThreadPoolThread(DownloadSpeedupUpdateAndStartIt);
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Every job is accepted here; whether the update is due is decided by CanExecute.
            return true;
        }

        /// <summary>
        /// Each failed precondition logs and returns false, so an unknown or unreadable version
        /// never triggers an update.
        /// </summary>
        private bool SpeedupNeedsUpdate()
        {
            if (!_deviceOptimization.IsInstalled)
            {
                _logger.Verbose("System Speedup is not installed, no need to update");
                return false;
            }

            var version = _deviceOptimization.Version;
            if (string.IsNullOrWhiteSpace(version))
            {
                _logger.Warning("Unable to get System Speedup version");
                return false;
            }

            // Version.TryParse needs at least a major and a minor part, so a bare "6" is rejected
            // here as invalid.
            if (!System.Version.TryParse(version, out var parsedVersion))
            {
                _logger.Warning("Invalid System Speedup version: {Version}", version);
                return false;
            }

            // Without SHA2 support the update is refused even when the installed version is older.
            if (!_sha2Encryption.IsSupported())
            {
                _logger.Warning("SHA2 is not supported, cannot update System Speedup");
                return false;
            }

            var needsUpdate = parsedVersion < RequiredVersion;
            _logger.Information("Installed System Speedup version: {Version}, needs update: {NeedsUpdate}", version,
                needsUpdate);
            return needsUpdate;
        }

        private async Task DownloadSpeedupUpdateAndStartIt()
        {
            _logger.Verbose("Downloading System Speedup from {DownloadUrl}", DownloadUrl);
            // All downloads share one fixed subfolder of the product temp path, which is created
            // on first use.
            var downloadFolder = Path.Combine(ProductDefinitions.TempFilePath, "SpeedupForceUpdate");
            if (!_fileSystemBackend.DirectoryExists(downloadFolder))
            {
                _fileSystemBackend.CreateDirectory(downloadFolder);
            }

            // A null or blank returned path is treated as a failed download;
            // CancellationToken.None means nothing can cancel the download.
            var filePath = await _fileDownloader.DownloadFileAsync(new Uri(DownloadUrl), downloadFolder, CancellationToken.None);
            if (string.IsNullOrWhiteSpace(filePath))
            {
                _logger.Error("Failed to download System Speedup update");
                return;
            }

            // Launches the installer with quiet setup switches and does not wait for it to exit;
            // only ProcessStartResult.Started counts as success.
            var processStartResult = _processStarter.StartAndForgetSigned(filePath, "/verysilent /nostart /norestart /suppressmsgboxes");
            if (processStartResult != ProcessStartResult.Started)
            {
                _logger.Error("Failed to start System Speedup update: {StartResult}", processStartResult);
                return;
            }

            _logger.Information("Successfully started System Speedup update");
        }
    }
}
