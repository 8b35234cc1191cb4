/*
 * Translates the plugin's generic scan request into arguments for the endpoint-protection scanner.
 * Convert derives the profile list and the path list separately from the same request and maps the
 * single ActionOnDetection choice onto four remediation flags. The smart-scan profile is fixed at
 * construction from an experiment flag, so an instance keeps the experiment state it saw when it
 * was created. Profiles with no SDK counterpart add nothing to the profile list but may add
 * concrete paths instead, such as removable drives or the Windows folder.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Common.Utils.FileSystem;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;
using DryIocAttributes;
using IEnvironment = Dalrotia.Spotlight.Common.Utils.IEnvironment;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [ExportEx(typeof(IScanArgsConverter))]
    internal class ScanArgsConverter : IScanArgsConverter
    {
        private readonly PredefinedScans _smartScanProfile;
        private readonly IEnvironment _environment;
        private readonly IDriveInfo _driveInfo;

        public ScanArgsConverter(IEnvironment environment, IDriveInfo driveInfo, ILansazoSmartScanExperiment lansazoSmartScanExperiment)
        {
            _environment = environment;
            _driveInfo = driveInfo;
            // When the experiment is active, a smart-scan request runs the SDK's Quick profile
            // instead of Smart.
            _smartScanProfile = lansazoSmartScanExperiment.IsActive
                ? PredefinedScans.Quick
                : PredefinedScans.Smart;
        }

        public EndpointProtectionScanArgs Convert(AntivirusScanArgs args)
        {
            // Example: Ignore turns all four flags off; Quarantine turns all four on; any other
            // action enables repair, deletion and cleanup but not quarantining before deletion.
            return new EndpointProtectionScanArgs()
            {
                Profiles = DetermineProfiles(args),
                Paths = DeterminePaths(args),
                EngineRepair = args.ActionOnDetection != AvScanActionOnDetection.Ignore,
                DeleteInfectedFile = args.ActionOnDetection != AvScanActionOnDetection.Ignore,
                QuarantineInfectedFileBeforeDeletion = args.ActionOnDetection == AvScanActionOnDetection.Quarantine,
                PerformSystemCleanupBeforeRemediation = args.ActionOnDetection != AvScanActionOnDetection.Ignore
            };
        }

        private List<PredefinedScans> DetermineProfiles(AntivirusScanArgs args)
        {
            // A smart scan ignores args.Profiles for the profile list, although DeterminePaths
            // still adds any paths those profiles map to.
            if (args.ScanType == AvScanType.SmartScan)
            {
                return new List<PredefinedScans>() { _smartScanProfile };
            }

            var result = new List<PredefinedScans>();
            // A null Profiles gives an empty list, and profiles that map to None are dropped
            // without error.
            args.Profiles?.ToList().ForEach(profile =>
            {
                var epProfile = AvScanToEndpointProtectionProfile(profile);
                epProfile.MatchSome(epProfile => result.Add(epProfile));
            });

            return result;
        }

        private List<string> DeterminePaths(AntivirusScanArgs args)
        {
            // Explicit locations come first and profile-derived paths are appended after them;
            // duplicates are not removed.
            var paths = args.Locations?.ToList() ?? new List<string>();
            args.Profiles?.ToList().ForEach(profile =>
            {
                paths.AddRange(GetPathsForProfile(profile));
            });
            return paths;
        }

        /// <summary>
        /// Quick, Full and Smart map to SDK profiles; every other value, including RemovableDrives
        /// and SystemDir, returns None and is handled through paths instead.
        /// </summary>
        private static Maybe<PredefinedScans> AvScanToEndpointProtectionProfile(AvScanProfile profile)
        {
            switch (profile)
            {
                case AvScanProfile.Quick:
                    return PredefinedScans.Quick;
                case AvScanProfile.Full:
                    return PredefinedScans.Complete;
                default:
                    if (profile == AvScanProfile.Smart)
                    {
                        return PredefinedScans.Smart;
                    }
                    break;
            }

            return Maybe.None;
        }

        /// <summary>
        /// Only RemovableDrives and SystemDir yield paths. Example: Profiles [Quick, SystemDir]
        /// gives the profile list [Quick] and the paths [locations..., Windows folder].
        /// </summary>
        private List<string> GetPathsForProfile(AvScanProfile avScanProfile)
        {
            switch (avScanProfile)
            {
                case AvScanProfile.RemovableDrives:
                    return _driveInfo.GetRemovableDrives();
                case AvScanProfile.SystemDir:
                    return new List<string>() { _environment.GetWindowsFolder() };
                default:
                    return new List<string>();
            }
        }
    }
}
