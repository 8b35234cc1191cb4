/*
 * Runs product update checks and installs on behalf of clients. StartCheckForUpdates starts the
 * updater in check-only mode on a pool thread, waits for it to exit, maps its exit code to a
 * result and raises UpdateCheckFinished. The constructor's own handler forwards that event to
 * clients. StartDownloadAndInstall waits DownloadAndInstallDelay, stores the current service file
 * version, then runs the product update scheduled task. WasUpdateSuccessful later compares that
 * stored version with the current one. Both start methods return Ok at once, before their work
 * finishes.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.ProductUpdate;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IProductUpdateServiceHost))]
    public class HostProductUpdateService : HostBaseService, IProductUpdateServiceHost
    {
        protected override Type ClientServiceType => typeof(IProductUpdateServiceClient);

        public event EventHandler<UpdateCheckFinishedArgs> UpdateCheckFinished;

        /// <summary>
        /// This value is settable, but the log line in StartDownloadAndInstall says 15 seconds
        /// whatever it holds.
        /// </summary>
        public TimeSpan DownloadAndInstallDelay { get; set; } = TimeSpan.FromSeconds(15);

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostProductUpdateService>(Component.ServiceHost);
        private readonly IScheduler _scheduler;
        private readonly ITaskRunner _taskRunner;
        private readonly IProductUpdaterProcessFactory _productUpdaterProcessFactory;
        private readonly IProcessStarter _processStarter;
        private readonly IGlobalSettings _settings;
        private readonly IFileVersionInfoFactory _fileVersionInfoFactory;

        public HostProductUpdateService(
            IHostCommunicationService communicationService, 
            IScheduler scheduler,
            ITaskRunner taskRunner,
            IProductUpdaterProcessFactory productUpdaterProcessFactory,
            IProcessStarter processStarter,
            IGlobalSettings settings,
            IFileVersionInfoFactory fileVersionInfoFactory) : base(communicationService)
        {
            _scheduler = scheduler;
            _taskRunner = taskRunner;
            _productUpdaterProcessFactory = productUpdaterProcessFactory;
            _processStarter = processStarter;
            _settings = settings;
            _fileVersionInfoFactory = fileVersionInfoFactory;

            // Subscribing to its own event means every result raised by the check is also sent to
            // clients.
            UpdateCheckFinished += OnUpdateCheckFinished;
        }

        public DefaultResponse StartCheckForUpdates()
        {
            _taskRunner.RunOnThreadPoolThread(() =>
            {
                _logger.Verbose("Checking for updates");

                // The using block disposes the updater process after it exits, and also on the
                // early return.
                using (var updaterProcess = _productUpdaterProcessFactory.CreateProcess(UpdaterRunMode.CheckOnly))
                {
                    var processStartResult = _processStarter.StartSigned(updaterProcess);
                    // If the updater did not start, Failed is reported and the method returns
                    // without waiting for the process.
                    if (processStartResult != ProcessStartResult.Started)
                    {
                        _logger.Error("Failed to start updater process");
                        UpdateCheckFinished?.Invoke(this, new UpdateCheckFinishedArgs { Result = Common.Interface.Services.UpdateCheckResult.Failed });
                        return;
                    }

                    updaterProcess.WaitForExit();

                    var exitCode = updaterProcess.ExitCode;
                    _logger.Verbose("Update check result: {ExitCode}", exitCode);
                    // Exit code 1 maps to an available update and 0 to no update; every other code
                    // maps to Failed. For example, both 2 and -3 report Failed.
                    UpdateCheckFinished?.Invoke(this, new UpdateCheckFinishedArgs { Result = 
                        exitCode == 1 ? Common.Interface.Services.UpdateCheckResult.SuccessUpdateAvailable : (exitCode == 0 ? Common.Interface.Services.UpdateCheckResult.SuccessUpdateNotAvailable : Common.Interface.Services.UpdateCheckResult.Failed) 
                    } 
                    );
                }
            });

            return DefaultResponse.Ok;
        }

        public DefaultResponse StartDownloadAndInstall()
        {
            _logger.Verbose("Running product update scheduled task in 15 seconds");

            _taskRunner.RunOnThreadPoolThread(async () =>
            {
                // The delay runs inside the pool-thread work, so the caller has already received
                // Ok.
                await Task.Delay(DownloadAndInstallDelay);
                // The version is stored before the scheduled task runs, so it records the version
                // from before the update.
                SetUpdateWasTriggered();
                _scheduler.RunTaskNow(Definitions.InternalTasks[TaskExecutor.ProductUpdate], false);
            });

            return DefaultResponse.Ok;
        }

        private void SetUpdateWasTriggered()
        {
            var serviceFileVersion = _fileVersionInfoFactory.GetFileVersionInfo(ProductDefinitions.ServicePath).FileVersion;
            _settings.Write(SettingsSections.Misc, "VersionBeforeManualUpdate", serviceFileVersion);
        }

        public DefaultResponse<bool> WasUpdateSuccessful()
        {
            var lastServiceFileVersion = _settings.Read<string>(SettingsSections.Misc,
                "VersionBeforeManualUpdate", string.Empty);
            // The entry is deleted right after it is read, so only the first call after an update
            // compares against the stored version.
            _settings.Delete(SettingsSections.Misc, "VersionBeforeManualUpdate");

            var currentServiceFileVersion = _fileVersionInfoFactory.GetFileVersionInfo(ProductDefinitions.ServicePath).FileVersion;

            // The result is true when the versions differ. For example, a stored "1.2" and a
            // current "1.3" give true.
            return new DefaultResponse<bool>(lastServiceFileVersion != currentServiceFileVersion);
        }

        private void OnUpdateCheckFinished(object sender, UpdateCheckFinishedArgs e)
        {
            SendEvent("UpdateCheckFinished", e);
        }

        /// <summary>
        /// Names the updater's exit codes. The check above compares against the raw values 0 and 1,
        /// which are NoUpdateAvailable and UpdateAvailable here.
        /// </summary>
        private enum UpdaterExitCode
        {
            /// <summary>
            /// This is another name for NoUpdateAvailable and has the same value, 0.
            /// </summary>
            ServiceExitCode = NoUpdateAvailable,
            NoUpdateAvailable = 0,
            UpdateAvailable = 1,
            Ok = 2,
            UiApplicationRunning = 4,
            UnhandledException = -1,
            AssemblyVerificationFailed = -2,
            Error = -3
        }
    }
}
