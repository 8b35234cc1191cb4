/*
 * Finds driver updates through the Windows Update Agent COM API and installs the ones a caller
 * picks. Each search first rebuilds the session: it creates an UpdateSession, registers the update
 * service whose ID comes from the registry (or a fixed fallback), and sets up a searcher. It then
 * polls an asynchronous search on the calling thread and stores the found updates, with their
 * licences accepted, in UpdatesCollectionMetadata. InstallDriverUpdate downloads the given
 * updates, makes a restore point, installs what was downloaded and turns the per-update outcomes
 * into a DriverUpdateResult. Because _session is replaced on each search, download and install use
 * the session from the most recent search.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using WUApiLib;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions
{
    public class DriverManager
    {
        /// <summary>
        /// The literal is too large for int, so it is cast unchecked to compare with
        /// Exception.HResult; a scan exception with this code is logged as a warning rather than an
        /// error.
        /// </summary>
        private const int WuEServiceStop = unchecked((int)0x8024001E);
        /// <summary>
        /// Compared with each update's install HResult; a match is counted as a failure that needs
        /// a reboot, so RebootNeeded is set.
        /// </summary>
        private const int WuEInstallNotAllowed = unchecked((int)0x80240016); //Installation not allowed installation of the update is not permitted.
        /// <summary>
        /// Replaced by every TryInitialize call; the downloader and installer are created from
        /// whichever session is current.
        /// </summary>
        private UpdateSession _session;
        private UpdateSearcher _updateSearcher;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<DriverManager>(Component.SoftwareUpdater);
        private readonly IRegistry _registry;

        /// <summary>
        /// Initialization failures are logged and swallowed, so construction succeeds even when
        /// Windows Update is unreachable and _updateSearcher may stay null.
        /// </summary>
        public DriverManager(IRegistry registry)
        {
            _registry = registry;
            TryInitialize();
            LocalInstalledDrivers = new List<SwuDeviceObject>();
            UpdatesCollectionMetadata = new UpdateCollection();
        }

        public List<SwuDeviceObject> LocalInstalledDrivers { get; set; }

        public UpdateCollection UpdatesCollectionMetadata { get; set; }

        /// <summary>
        /// Replaces the list as a whole, so drivers from an earlier call are dropped rather than
        /// merged.
        /// </summary>
        public void CollectCurrentInstalledDrivers()
        {
            var devConWrapper = new DevConWrapper();
            LocalInstalledDrivers = devConWrapper.GetInstalledDrivers();
        }

        /// <summary>
        /// Returns true only when the search found at least one update; any exception during setup
        /// or search is logged and yields false.
        /// </summary>
        public bool IsDriverUpdateAvailable()
        {
            try
            {
                // Cleared first so that updates from a previous scan never survive a failed or
                // empty scan.
                UpdatesCollectionMetadata.Clear();
                // Re-initializing on every call gives each scan a fresh session and service
                // registration.
                if (!TryInitialize() || _updateSearcher == null)
                {
                    return false;
                }

                var allUpdates = SearchForUpdates();
                return allUpdates.Match(
                    updates =>
                    {
                        foreach (IUpdate updateMetadata in updates)
                        {
                            // Licences are accepted during the search, so each stored update is
                            // already accepted before any download or install.
                            if (!updateMetadata.EulaAccepted)
                            {
                                updateMetadata.AcceptEula();
                            }
                            UpdatesCollectionMetadata.Add(updateMetadata);
                        }

                        return true;
                    },
                    () => false);
            }
            catch (Exception e)
            {
                if (e.HResult == WuEServiceStop)
                {
                    _logger.Warning(e, "ERROR while scanning, WU service being shut down");
                }
                else
                {
                    _logger.Error(e, "ERROR while scanning. Message: {Message}", e.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when the collection is empty, the download does not succeed, no installer
        /// is created or nothing was downloaded; otherwise one DriverUpdateInfo is added per
        /// installed update.
        /// </summary>
        public DriverUpdateResult? InstallDriverUpdate(UpdateCollection updateMetadataCollection)
        {
            if (updateMetadataCollection.Count == 0)
            {
                return null;
            }

            var downloadedUpdates = DownloadDriverUpdatePackages(updateMetadataCollection);
            if (downloadedUpdates != null &&
                _session.CreateUpdateInstaller() is IUpdateInstaller installer)
            {
                if (downloadedUpdates.Count > 0)
                {
                    installer.Updates = downloadedUpdates;
                    var driverUpdateResult = new DriverUpdateResult
                    {
                        FailedCount = 0,
                        SuccessfulCount = 0
                    };

                    // The restore point's outcome is only logged; installation goes ahead whether
                    // or not it was created.
                    MakeRestorePoint();

                    var result = installer.Install();

                    var restartRequired = false;

                    // Index i of the installation result corresponds to index i of
                    // installer.Updates.
                    for (var updateIndex = 0; updateIndex < installer.Updates.Count; updateIndex++)
                    {
                        var individualResult = new DriverUpdateInfo();
                        var installationResult = result.GetUpdateResult(updateIndex);
                        var installationResultCode = installationResult.ResultCode;
                        individualResult.Successful =
                            installationResultCode == OperationResultCode.orcSucceeded;

                        // The cast fails for an update that is not a driver update; the entry is
                        // then kept with no hardware ID.
                        try
                        {
                            individualResult.DriverHardwareId =
                                ((IWindowsDriverUpdate2)installer.Updates[updateIndex]).DriverHardwareID;
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e, "ERROR while updating. Message: {Message}", e.Message);
                        }

                        driverUpdateResult.UpdateInfos.Add(individualResult);

                        if (individualResult.Successful)
                        {
                            driverUpdateResult.SuccessfulCount++;
                        }
                        else
                        {
                            if (installationResult.HResult == WuEInstallNotAllowed)
                            {
                                restartRequired = true;
                                _logger.Warning(
                                    "Driver update failed because of a pending mandatory reboot (resCode={0} AND HResult={1})",
                                    installationResultCode,
                                    installationResult.HResult);
                            }
                            else
                            {
                                _logger.Error(
                                    "Driver update failed, resCode={0} AND HResult={1}",
                                    installationResultCode,
                                    installationResult.HResult);
                            }

                            driverUpdateResult.FailedCount++;
                        }
                    }

                    if (result != null)
                    {
                        // Example: two updates, one succeeded and one failed with
                        // WuEInstallNotAllowed, and RebootRequired is false, giving
                        // SuccessfulCount 1, FailedCount 1 and RebootNeeded true.
                        if (result.RebootRequired || restartRequired)
                        {
                            _logger.Debug("Reboot is required for one of more updates.");
                            driverUpdateResult.RebootNeeded = true;
                        }

                        return driverUpdateResult;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// New instances are assigned, so references taken earlier keep their old contents.
        /// </summary>
        public void ClearLists()
        {
            LocalInstalledDrivers = new List<SwuDeviceObject>();
            UpdatesCollectionMetadata = new UpdateCollection();
        }

        /// <summary>
        /// A positive result counts as success; -16 and -32 log their own messages, and every other
        /// value, zero included, logs the generic failure.
        /// </summary>
        public void MakeRestorePoint()
        {
            var result = SystemRestore.CreateRestorePoint("Driver Update");
            if (result > 0)
            {
                _logger.Information($"Restore point CREATED!");
                return;
            }

            if (result == -16)
            {
                _logger.Error("Restore point creation FAILED! -  Enabling WMI Failed");
                return;
            }

            if (result == -32)
            {
                _logger.Error("Restore point creation FAILED! -  DLL Not found");
                return;
            }

            _logger.Error("Restore point creation FAILED! -  System Restore point Not Available");
        }

        /// <summary>
        /// The order matters: the searcher is created from the new session, and only after the
        /// service registration succeeds; on failure _updateSearcher keeps its earlier value.
        /// </summary>
        private bool TryInitialize()
        {
            _session = new UpdateSession();
            var managerConfigured = TryPrepareServiceManager();
            if (managerConfigured)
            {
                CreateUpdateSearcher();
                return true;
            }

            return false;
        }

        /// <summary>
        /// An online, machine-only search; ssOthers makes the searcher use the ServiceID set just
        /// before.
        /// </summary>
        private void CreateUpdateSearcher()
        {
            _updateSearcher = _session.CreateUpdateSearcher();
            _updateSearcher.Online = true;
            _updateSearcher.SearchScope = SearchScope.searchScopeMachineOnly;
            _updateSearcher.ServiceID = GetDefaultServiceIdFromRegistry();
            _updateSearcher.ServerSelection = ServerSelection.ssOthers;
        }

        /// <summary>
        /// Any exception from creating the manager or registering the service is logged and
        /// reported as false.
        /// </summary>
        private bool TryPrepareServiceManager()
        {
            try
            {
                var updateServiceManager = _session.CreateUpdateServiceManager();
                updateServiceManager.AddService2(GetDefaultServiceIdFromRegistry(), 7, string.Empty);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unable to connect to the Windows Update service.");
                return false;
            }
        }

        /// <summary>
        /// Starts the search asynchronously, then checks it every 200 ms up to 1500 times, blocking
        /// for roughly 300 seconds at most before aborting. Returns None when the job is not
        /// created, when no updates are found, or on timeout.
        /// </summary>
        private Maybe<IEnumerable<IUpdate>> SearchForUpdates()
        {
            var searchCallback = new SearchCompleteCallback();
            const string driverTypeInstalledCriteria = "Type='Driver' and IsInstalled = 0";
            var searchJob = _updateSearcher.BeginSearch(driverTypeInstalledCriteria, searchCallback, null);
            if (searchJob == null)
            {
                return Maybe<IEnumerable<IUpdate>>.None;
            }

            for (var abortCounter = 0; abortCounter < 1500; abortCounter++)
            {
                System.Threading.Thread.Sleep(200);
                if (searchJob.IsCompleted)
                {
                    var searchResult = _updateSearcher.EndSearch(searchJob);
                    if (searchResult.Updates.Count > 0)
                    {
                        return Maybe.Some(searchResult.Updates.Cast<IUpdate>());
                    }

                    return Maybe<IEnumerable<IUpdate>>.None;
                }
            }

            searchJob.RequestAbort();
            _logger.Information("ERROR while scanning. Message: Timed out!");
            return Maybe<IEnumerable<IUpdate>>.None;
        }

        /// <summary>
        /// Downloads the whole collection; if the overall result is orcSucceeded, only the updates
        /// flagged IsDownloaded are kept, so the result can be empty. Any other overall result
        /// gives null.
        /// </summary>
        private UpdateCollection? DownloadDriverUpdatePackages(UpdateCollection updateMetadataUpdateCollection)
        {
            var updatesToDownload = updateMetadataUpdateCollection;
            var updateDownloader = _session.CreateUpdateDownloader();
            updateDownloader.Updates = updatesToDownload;
            var downloadResult = updateDownloader.Download();
            if (downloadResult != null
                && downloadResult.ResultCode == OperationResultCode.orcSucceeded)
            {
                var downloadedUpdates = new UpdateCollection();
                for (int i = 0; i < updatesToDownload.Count; i++)
                {
                    if (updatesToDownload[i].IsDownloaded)
                    {
                        downloadedUpdates.Add(updatesToDownload[i]);
                    }
                }

                return downloadedUpdates;
            }

            return null;
        }

        /// <summary>
        /// Reads the DefaultService value; a lookup that throws is logged at information level, and
        /// an empty or null value falls back to a fixed ID.
        /// </summary>
        private string GetDefaultServiceIdFromRegistry()
        {
            var serviceId = string.Empty;
            try
            {
                serviceId = _registry.GetStringValue(
                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Services",
                    "DefaultService",
                    string.Empty,
                    false);
            }
            catch (Exception e)
            {
                _logger.Information("Information: {Message}", e.Message);
            }

            if (string.IsNullOrEmpty(serviceId))
            {
                serviceId = "7971f918-a847-4430-9279-4a52d1efe18d";
            }

            return serviceId;
        }
    }
}
