/*
 * Base class for installers of the product's own components. Execute refuses while a UI
 * application is running, downloads the package, and checks the version read from the download
 * with the injected version checker before handing the file to RunSilent. RunSilent locks the file
 * and requires IsDalrotiaSigned to pass. It then starts the file through the tracked process
 * starter with TEMP and TMP set to the download directory and with tracking properties that
 * include the installed version. Every outcome is tracked in a finally block, and an outcome of
 * Error also triggers OnError.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Updater.Installers.RunningUiApplicationDetectors;
using Dalrotia.Spotlight.Common.Updater.Installers.Signature;
using Dalrotia.Spotlight.Common.Updater.Network;
using Dalrotia.Spotlight.Common.Updater.Tracking;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge;
using Dalrotia.Spotlight.Common.Updater.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Serilog;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    abstract class SpotlightComponentInstaller : IComponentInstaller
    {
        private readonly IRunningUiApplicationDetector _runningUiApplicationDetector;
        private readonly IUpdateDownloader _updateDownloader;
        private readonly IVersionChecker _versionChecker;
        private readonly ISignatureVerifier _verifier;
        private readonly ITrackedProcessStarter _trackedProcessStarter;
        private readonly IImpersonate _impersonate;
        private readonly IVersionExtractor _versionExtractor;
        private readonly IFileLocker _fileLocker;
        private readonly IRegistry _registry;
        private readonly UpdateInfo _info;
        private readonly IUpdatePropertiesProvider _updatePropertiesProvider;
        private readonly IUpdateAttemptTracker _updateAttemptTracker;

        public abstract string TrackingComponentId { get; }

        protected abstract string GetDefaultArgs();
        protected abstract string GetVersionFileName();

        private readonly ILogger _logger = LoggerFactory.GetLogger<SpotlightInstaller>();

        public SpotlightComponentInstaller(
            UpdateInfo info,
            IRunningUiApplicationDetector runningUiApplicationDetector,
            IUpdateDownloader updateDownloader,
            IVersionChecker versionChecker,
            ISignatureVerifier verifier,
            ITrackedProcessStarter trackedProcessStarter,
            IImpersonate impersonate,
            IVersionExtractor versionExtractor,
            IFileLocker fileLocker,
            IRegistry registry,
            IUpdatePropertiesProvider updatePropertiesProvider,
            IUpdateAttemptTracker updateAttemptTracker)
        {
            _info = info;
            _runningUiApplicationDetector = runningUiApplicationDetector;
            _updateDownloader = updateDownloader;
            _versionChecker = versionChecker;
            _verifier = verifier;
            _trackedProcessStarter = trackedProcessStarter;
            _impersonate = impersonate;
            _versionExtractor = versionExtractor;
            _fileLocker = fileLocker;
            _registry = registry;
            _updatePropertiesProvider = updatePropertiesProvider;
            _updateAttemptTracker = updateAttemptTracker;
        }

        public ExitCode Execute()
        {
            // Starts as Error so that an exception thrown before any result is set is still
            // tracked as Error and still runs OnError before it propagates.
            ExitCode exitCode = ExitCode.Error;
            try
            {
                _logger.Verbose("Checking install prerequisites ...");

                // Checked before downloading, so nothing is downloaded while a UI application is
                // open.
                if (IsAnyUiApplicationRunning())
                {
                    exitCode = ExitCode.UiApplicationRunning;
                    return exitCode;
                }

                if (!_updateDownloader.DownloadUpdate(_info).TryGetValue(out FileInfo fileInfo))
                {
                    exitCode = ExitCode.DownloadError;
                    return exitCode;
                }

                // Check for new / other version for updating after download is finished
                Maybe<System.Version>  newVersion = _versionExtractor.GetVersion(fileInfo);
                // False both when no version can be read from the download and when the checker
                // rejects it. The attempt note then records that version, or "N/A", passed as the
                // fallback text, when none was read.
                if (!newVersion.HasValue(_versionChecker.ShouldUpdateTo))
                {
                    _updateAttemptTracker.AddAttemptInformation("Invalid New Version", newVersion.ToVersionString("N/A"));
                    exitCode = ExitCode.InvalidVersion;
                    return exitCode;
                }

                exitCode = RunSilent(fileInfo);
                return exitCode;
            }
            finally
            {
                // Only a plain Error calls OnError; UiApplicationRunning, DownloadError,
                // InvalidVersion and FileVerificationError are tracked without it.
                if (exitCode == ExitCode.Error)
                {
                    OnError();
                }
                _updateAttemptTracker.Track(TrackingComponentId, exitCode);
            }
        }

        /// <summary>
        /// Virtual so that subclasses can change how the verified file is run. The lock taken below
        /// stays held to the end of the try block, through the signature check and the process
        /// start.
        /// </summary>
        protected virtual ExitCode RunSilent(FileInfo fileInfo)
        {
            //check if the file exists 
            if (!fileInfo.Exists)
            {
                _logger.Error("File does not exist");
                return ExitCode.Error;
            }

            try
            {
                using var fileLockHandle = _fileLocker.Lock(fileInfo);

                //check the signature of the file
                if (!_verifier.IsDalrotiaSigned(fileInfo))
                {
                    _logger.Error("File signature check failed {FileName}", fileInfo.Name);
                    return ExitCode.FileVerificationError;
                }

                // Set temp environment variables to the directory of the downloaded file.
                var processEnvironmentVariables = new Dictionary<string, string>
                {
                    ["TEMP"] = fileInfo.DirectoryName,
                    ["TMP"] = fileInfo.DirectoryName
                };

                _logger.Information("Installing update from {FileInfo} with args {DefaultArgs}", fileInfo, GetDefaultArgs());

                // The child process sees the download directory as its TEMP and TMP folders. Ok
                // reflects only that TryStartProcess returned a process; an empty result maps to
                // Error.
                var exitCode = _trackedProcessStarter.TryStartProcess(fileInfo, GetDefaultArgs(), GetTrackingProperties(fileInfo), processEnvironmentVariables)
                    .Match(process =>
                    {
                        _logger.Verbose("Update process {Process} successfully started", process.ProcessName);
                        return ExitCode.Ok;
                    }, () => ExitCode.Error);

                return exitCode;
            }
            catch (System.Exception e)
            {
                // Exceptions from locking, verifying or starting become Error, which in turn makes
                // Execute call OnError.
                _logger.Error(e, "Error installing update from {FileInfo}", fileInfo);
                return ExitCode.Error;
            }
        }

        protected virtual void OnError()
        {
            // The UI is started only when the VersionBeforeManualUpdate value under RegKey\Misc is
            // non-empty. It is launched in the active session with the
            // /ShowAfterProductUpdateDialog switch.
            if (!string.IsNullOrEmpty(_registry.GetStringValue($@"{ProductDefinitions.RegKey}\{SettingsSections.Misc}", "VersionBeforeManualUpdate")))
            {
                _logger.Verbose("Starting UI to display failed product update");
                _impersonate.StartInActiveSession(ProductDefinitions.MainUiPath, "/ShowAfterProductUpdateDialog");
            }
        }

        private bool IsAnyUiApplicationRunning()
        {
            var uiApplicationsRunning = _runningUiApplicationDetector.GetUiApplicationsRunning();
            if (uiApplicationsRunning.Any())
            {
                // The running applications are logged and added to the attempt information as a
                // comma-separated list, so two apps A and B become "A, B".
                _logger.Information("An UI application is running ({UiApps}), exiting", uiApplicationsRunning);
                _updateAttemptTracker.AddAttemptInformation("UI Applications Running", string.Join(", ", uiApplicationsRunning));
                return true;
            }

            return false;
        }

        private Dictionary<string, object> GetTrackingProperties(FileInfo fileInfo)
        {
            // Properties come from the provider for this file, the current version and the
            // tracking id, converted to a dictionary for the process starter.
            return _updatePropertiesProvider.GetAdditionalProperties(fileInfo, GetCurrentVersion(), TrackingComponentId).ToDictionary();
        }

        private string GetCurrentVersion()
        {
            // The current version is read from the subclass's version file. When none can be read,
            // it becomes an empty string rather than a missing value.
            return _versionExtractor.GetVersion(GetVersionFileName()).ToVersionString(string.Empty);
        }
    }
}
