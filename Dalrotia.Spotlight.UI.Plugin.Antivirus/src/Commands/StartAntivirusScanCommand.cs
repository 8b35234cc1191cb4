/*
 * Runs an antivirus scan requested from the command line or as an app command, after showing the
 * active scans page. The parameter picks the kind of scan. "quick" or "full" starts a predefined
 * profile scan, linked to a scheduler entry. Any other value is taken as the name of a file in the
 * temp folder that lists paths, one per line. That file is read, scanned as a custom scan,
 * deleted, and reported to telemetry. Failures are logged and never thrown back to the caller.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using Dalrotia.Spotlight.UI.Common.CommandLineActions;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Commands
{
    [ExportEx(typeof(IAppCommand))]
    [ExportEx(typeof(ICommandLineAction))]
    internal sealed class StartAntivirusScanCommand : IAppCommand, ICommandLineAction
    {
        /// <summary>
        /// Upper bound on the custom scan name length; longer names are cut by GetScanName.
        /// </summary>
        private const int NameMaxLength = 254;
        private readonly ILogger _logger = LoggerFactory.GetLogger<StartAntivirusScanCommand>(Dalrotia.Spotlight.Common.Utils.Logging.Component.SpotlightAntivirusPlugin);
        private readonly IAntivirusScannerServiceClient _antivirusScanner;
        private readonly INavigationService _navigation;
        private readonly ITranslationManager _translation;
        private readonly IAntivirusFeature _antivirusFeature;
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly ITelemetryServiceClient _telemetryServiceClient;
        private readonly ISchedulerStore _schedulerStore;

        public string Name => nameof(StartAntivirusScanCommand);
        public CommandLineActionId ActionId => CommandLineActionId.StartAntivirusScan;

        /// <summary>
        /// Maps a parameter to a scan profile and the suffix of its translation key. Lookup uses
        /// the default ordinal comparer, so "Quick" does not match and is treated as a custom scan
        /// file name.
        /// </summary>
        private static readonly IDictionary<string, (AvScanProfile profile, string profileTranslationKey)> ScanProfilesMap =
            new Dictionary<string, (AvScanProfile, string)>
            {
                { "quick", (AvScanProfile.Quick, "Quick") },
                { "full", ( AvScanProfile.Full, "Full")},
            };

        public StartAntivirusScanCommand(
            IAntivirusScannerServiceClient antivirusScanner,
            INavigationService navigation,
            ITranslationManager translation,
            IAntivirusFeature antivirusFeature,
            IFileSystemBackend fileSystemBackend,
            IScannerProxyViewModel scannerProxyViewModel,
            ITelemetryServiceClient telemetryServiceClient,
            ISchedulerStore schedulerStore)
        {
            _antivirusScanner = antivirusScanner;
            _navigation = navigation;
            _translation = translation;
            _antivirusFeature = antivirusFeature;
            _fileSystemBackend = fileSystemBackend;
            _scannerProxyViewModel = scannerProxyViewModel;
            _telemetryServiceClient = telemetryServiceClient;
            _schedulerStore = schedulerStore;
        }

        /// <summary>
        /// Does nothing at all when the antivirus feature is unavailable. A null parameter only
        /// shows the active scans page without starting a scan.
        /// </summary>
        public async Task ExecuteAsync(string parameter)
        {
            if (!_antivirusFeature.IsAvailable)
                return;

            _navigation.NavigateToMainPage();
            _navigation.NavigateTo<ScannerProxyViewModel>();
            _scannerProxyViewModel.ShowActiveScans();

            if (parameter != null)
            {
                string scanParam = parameter;
                StartScan(scanParam);
            }

            await Task.CompletedTask;
        }

        private void StartScan(string scanParam)
        {
            if (ScanProfilesMap.TryGetValue(scanParam, out var profileRealtime))
            {
                _logger.Information("Starting profile scan : {Profile}", profileRealtime.profile);
                StartProfileScan(profileRealtime);
            }
            else
            {
                _logger.Information("Starting custom scan");
                StartCustomScan(scanParam);
            }
        }
        
        /// <summary>
        /// Nothing starts while a scheduled scan is running. A predefined scheduler entry whose
        /// TaskId is still Guid.Empty is first committed to the scheduler store to get an id. That
        /// id goes in the scan args, so the run is tied to that entry. If no predefined entry has
        /// this profile, Guid.Empty is sent.
        /// </summary>
        private void StartProfileScan((AvScanProfile profile, string profileNameKey) scanProfile)
        {
            if (IsScanRunning())
                return;

            SchedulerEntryViewModel entry = GetSchedulerEntryByProfile(scanProfile.profile);
            if (entry != null && entry.TaskId == Guid.Empty)
            {
                entry.TaskId = _schedulerStore.CommitAdd(entry);
            }

            // Name is the translated profile name, for example "full" gives the key
            // "SchedulerProfileNameFull".
            AntivirusScanArgs scanArgs = new AntivirusScanArgs
            {
                Name = TranslateProfile(scanProfile.profileNameKey),
                Profiles = new[] { scanProfile.profile },
                SchedulerTaskId = entry?.TaskId ?? Guid.Empty
            };

            _antivirusScanner.StartScan(scanArgs);
        }

        /// <summary>
        /// Rejects an empty path, meaning a bad name or a path outside temp, and a file that does
        /// not exist. If reading fails, the scan still starts with no locations and the "Custom"
        /// name. The content file is deleted only after StartScan has been called.
        /// </summary>
        private void StartCustomScan(string contentFileName)
        {
            string contentFilePath = GetContentFilePath(contentFileName);

            if (string.IsNullOrEmpty(contentFilePath) || !_fileSystemBackend.FileExists(contentFilePath))
            {
                _logger.Error("Scan content file not available. Specified path : {Path}.", contentFilePath);
                return;
            }

            string[] locations = GetScanLocations(contentFilePath);
            string scanName = GetScanName(locations);

            _logger.Information("Scan locations : {Locations}", locations);
            _antivirusScanner.StartScan(new AntivirusScanArgs { Name = scanName, Locations = locations });

            TryDeleteFile(contentFilePath);

            _telemetryServiceClient.TrackEvent(new TelemetryEventArgs("Spotlight Context Menu Click",
                new TelemetryEventProperty("source", "explorer"),
                new TelemetryEventProperty("command", "Run Custom Scan")));
        }

        /// <summary>
        /// Names the scan after the first location: the file or folder name if it exists on disk.
        /// Otherwise the name stays the translated "Custom". For example "C:\Data\Reports" gives
        /// "Reports". A 300-character name is cut to its first 254 characters.
        /// </summary>
        private string GetScanName(string[] locations)
        {
            string targetLocation = locations.FirstOrDefault();
            string name = TranslateProfile("Custom");

            if (targetLocation == null) return name;

            if (_fileSystemBackend.FileExists(targetLocation))
            {
                name = _fileSystemBackend.GetFileInfo(targetLocation).Name;
            }
            else if (_fileSystemBackend.DirectoryExists(targetLocation))
            {
                name = _fileSystemBackend.GetDirectoryInfo(targetLocation).Name;
            }

            return  name.Length <= NameMaxLength ? name : name.Substring(0, NameMaxLength);
        }

        private void TryDeleteFile(string contentFilePath)
        {
            _fileSystemBackend.DeleteFile(contentFilePath);
        }

        /// <summary>
        /// Resolves the name against the temp folder and rejects anything that ends up outside it.
        /// With temp "C:\Temp\", "list.txt" gives "C:\Temp\list.txt". "..\list.txt" resolves to
        /// "C:\list.txt" and returns an empty string. So does a rooted name, because Path.Combine
        /// keeps the second path as it is. The trailing separator is added so a sibling like
        /// "C:\TempOther\x" cannot pass the prefix check. Any exception from path handling also
        /// gives an empty string.
        /// </summary>
        private string GetContentFilePath(string contentFileName)
        {
            try
            {
                string basePath = Path.GetFullPath(Path.GetTempPath());
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    basePath += Path.DirectorySeparatorChar;

                string fullPath = Path.GetFullPath(Path.Combine(basePath, contentFileName));
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Error("Content file path is outside of the temporary folder. Specified name : {Name}.", contentFileName);
                    return string.Empty;
                }

                return fullPath;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to create content file path.");
                return string.Empty;
            }
        }

        private string[] GetScanLocations(string contentPath)
        {
            try
            {
                return _fileSystemBackend.ReadAllLines(contentPath);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to extract locations from provided content path.");
                return new string[] { };
            }
        }

        /// <summary>
        /// Checks only the scheduled scan type. A failed status request counts as not running.
        /// </summary>
        private bool IsScanRunning()
        {
            ScanStatusResponse response = _antivirusScanner.GetScanStatus(new AntivirusScanStatusArgs { ScanType = AvScanType.Scheduled });
            return response.Response == Dalrotia.Spotlight.Common.Interface.Response.EResponse.Success
                && response.RunStatus == ScanRunStatus.Running;
        }

        private string TranslateProfile(string name)
        {
            return _translation.Translate("SchedulerProfileName" + name);
        }

        private SchedulerEntryViewModel GetSchedulerEntryByProfile(AvScanProfile profile)
        {
            // Picks the first predefined scheduler entry whose profile matches, or null.
            return _schedulerStore.Predefined.FirstOrDefault(p => p.GetProfile() == profile);
        }
    }
}
