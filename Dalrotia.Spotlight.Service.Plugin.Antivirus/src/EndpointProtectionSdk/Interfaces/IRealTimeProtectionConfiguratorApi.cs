/*
 * Exposes the real-time protection settings as get and set calls, each returning a Result that
 * holds the value or an EpSdkError. Some lists are not symmetric: behavior exclusions can only be
 * read or removed, trusted processes only read or added, and protected registry keys only read or
 * added.
 */
using System;
using System.Collections.Generic;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces
{
    public interface IRealTimeProtectionConfiguratorApi
    {
        event EventHandler ConfigurationChanged;
        /// <summary>
        /// Raised separately from ConfigurationChanged, so listeners on the exclusion list need
        /// their own subscription.
        /// </summary>
        event EventHandler BehaviorExclusionListChanged;
        Result<bool, EpSdkError> GetRansomwareProtectionStatus();
        Result<bool, EpSdkError> SetRansomwareProtectionStatusElevated(bool enabled);
        Result<bool, EpSdkError> StartRansomwareProtection();
        Result<bool, EpSdkError> StopRansomwareProtection();
        Result<bool, EpSdkError> GetScanNetworkDrivesEnabled();
        Result<bool, EpSdkError> SetScanNetworkDrivesEnabled(bool enabled);
        /// <summary>
        /// The default extension list is read apart from the current one, so the two can be
        /// compared.
        /// </summary>
        Result<List<string>, EpSdkError> GetDefaultFilteredFileExtensions();
        Result<List<string>, EpSdkError> GetFilteredFileExtensions();
        Result<bool, EpSdkError> SetFilteredFileExtensions(List<string> extensions);
        Result<List<BehaviorExclusionItem>, EpSdkError> GetBehaviorExclusionList();
        Result<bool, EpSdkError> RemoveFromBehaviorExclusionList(string exclusionInfo);
        Result<ArchivesSettings, EpSdkError> GetArchiveSettings();
        Result<bool, EpSdkError> SetArchiveSettings(ArchivesSettings archiveSettings);
        Result<List<string>, EpSdkError> GetTrustedProcesses();
        Result<bool, EpSdkError> AddTrustedProcess(string path);
        /// <summary>
        /// Paths and registry keys are added together with the AccessControlList rights that apply
        /// to them.
        /// </summary>
        Result<bool, EpSdkError> AddPathToProtectionList(string path, AccessControlList rights);
        Result<bool, EpSdkError> RemovePathFromProtectionList(string path);
        Result<List<string>, EpSdkError> GetProtectedRegistryKeys();
        Result<bool, EpSdkError> AddRegistryKeyToProtectionList(string fullKeyPath, AccessControlList rights);
    }
}
