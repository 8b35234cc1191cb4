using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Real-time protection settings and lists of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class RealTimeProtectionConfigurator : Proxy<IRealTimeProtectionConfigurator>, IRealTimeProtectionConfigurator
    {
        public RealTimeProtectionConfigurator(IMessenger messenger) : base(messenger)
        {
        }

        public bool IsHostsFileProtectionEnabled { get => Get<bool>(nameof(IsHostsFileProtectionEnabled)); set => Set(nameof(IsHostsFileProtectionEnabled), value); }
        public bool IsQuarantineEnabled { get => Get<bool>(nameof(IsQuarantineEnabled)); set => Set(nameof(IsQuarantineEnabled), value); }
        public bool IsScanNetworkDrivesEnabled { get => Get<bool>(nameof(IsScanNetworkDrivesEnabled)); set => Set(nameof(IsScanNetworkDrivesEnabled), value); }
        public bool IsProcessProtectionEnabled { get => Get<bool>(nameof(IsProcessProtectionEnabled)); set => Set(nameof(IsProcessProtectionEnabled), value); }
        public bool IsFileProtectionEnabled { get => Get<bool>(nameof(IsFileProtectionEnabled)); set => Set(nameof(IsFileProtectionEnabled), value); }
        public bool IsBehaviorDetectionsEnabled { get => Get<bool>(nameof(IsBehaviorDetectionsEnabled)); set => Set(nameof(IsBehaviorDetectionsEnabled), value); }
        public bool IsProtectionCloudScanEnabled { get => Get<bool>(nameof(IsProtectionCloudScanEnabled)); set => Set(nameof(IsProtectionCloudScanEnabled), value); }
        public bool IsUrlCloudScanEnabled { get => Get<bool>(nameof(IsUrlCloudScanEnabled)); set => Set(nameof(IsUrlCloudScanEnabled), value); }
        public bool IsNamedPipeProtectionEnabled { get => Get<bool>(nameof(IsNamedPipeProtectionEnabled)); set => Set(nameof(IsNamedPipeProtectionEnabled), value); }
        public ArchivesSettings ArchiveSettings { get => Get<ArchivesSettings>(nameof(ArchiveSettings)); set => Set(nameof(ArchiveSettings), value); }
        public bool IsFileAccessBlockedNotificationEnabled { get => Get<bool>(nameof(IsFileAccessBlockedNotificationEnabled)); set => Set(nameof(IsFileAccessBlockedNotificationEnabled), value); }
        public void SetFilteredFileExtensions(List<string> extensions) => Call(nameof(SetFilteredFileExtensions), extensions);
        public List<string> GetFilteredFileExtensions() => Call<List<string>>(nameof(GetFilteredFileExtensions));
        public List<string> GetDefaultFilteredFileExtensions() => Call<List<string>>(nameof(GetDefaultFilteredFileExtensions));
        public void AddPersistentProtectedProcess(string path) => Call(nameof(AddPersistentProtectedProcess), path);
        public void RemovePersistentProtectedProcess(string path) => Call(nameof(RemovePersistentProtectedProcess), path);
        public bool IsPersistentProtectedProcess(string path) => Call<bool>(nameof(IsPersistentProtectedProcess), path);
        public List<string> GetPersistentProtectedProcesses() => Call<List<string>>(nameof(GetPersistentProtectedProcesses));
        public void AddTrustedProcess(string path) => Call(nameof(AddTrustedProcess), path);
        public void RemoveTrustedProcess(string path) => Call(nameof(RemoveTrustedProcess), path);
        public List<string> GetTrustedProcesses() => Call<List<string>>(nameof(GetTrustedProcesses));
        public void AddProtectedPipe(string pipe) => Call(nameof(AddProtectedPipe), pipe);
        public void RemoveProtectedPipe(string pipe) => Call(nameof(RemoveProtectedPipe), pipe);
        public List<string> GetProtectedPipes() => Call<List<string>>(nameof(GetProtectedPipes));
        public void ProtectPathFromModification(string path) => Call(nameof(ProtectPathFromModification), path);
        public void UnprotectPathFromModification(string path) => Call(nameof(UnprotectPathFromModification), path);
        public List<string> GetPathsProtectedFromModification() => Call<List<string>>(nameof(GetPathsProtectedFromModification));
        public void ProtectRegistryKeyFromModification(string path) => Call(nameof(ProtectRegistryKeyFromModification), path);
        public void UnprotectRegistryKeyFromModification(string path) => Call(nameof(UnprotectRegistryKeyFromModification), path);
        public List<string> GetRegistryKeysProtectedFromModification() => Call<List<string>>(nameof(GetRegistryKeysProtectedFromModification));
        public void RemoveFromBehaviorExclusionList(string exclusionInfo) => Call(nameof(RemoveFromBehaviorExclusionList), exclusionInfo);
        public List<BehaviorExclusionItem> GetBehaviorExclusionList() => Call<List<BehaviorExclusionItem>>(nameof(GetBehaviorExclusionList));
        public event EventHandler ConfigurationChanged { add => Subscribe(nameof(ConfigurationChanged), value); remove => Unsubscribe(nameof(ConfigurationChanged), value); }
        public event EventHandler BehaviorExclusionListChanged { add => Subscribe(nameof(BehaviorExclusionListChanged), value); remove => Unsubscribe(nameof(BehaviorExclusionListChanged), value); }
        public void AddPathToProtectionList(string path, AccessControlList rights) => Call(nameof(AddPathToProtectionList), path, rights);
        public void RemovePathFromProtectionList(string path) => Call(nameof(RemovePathFromProtectionList), path);
        public List<ProtectedItem> GetProtectedPaths() => Call<List<ProtectedItem>>(nameof(GetProtectedPaths));
        public void AddRegistryKeyToProtectionList(string fullKeyPath, AccessControlList rights) => Call(nameof(AddRegistryKeyToProtectionList), fullKeyPath, rights);
        public void RemoveRegistryKeyFromProtectionList(string fullKeyPath) => Call(nameof(RemoveRegistryKeyFromProtectionList), fullKeyPath);
        public List<ProtectedItem> GetProtectedRegistryKeys() => Call<List<ProtectedItem>>(nameof(GetProtectedRegistryKeys));
        public bool IsRansomwareProtectionEnabled { get => Get<bool>(nameof(IsRansomwareProtectionEnabled)); set => Set(nameof(IsRansomwareProtectionEnabled), value); }
    }
}
