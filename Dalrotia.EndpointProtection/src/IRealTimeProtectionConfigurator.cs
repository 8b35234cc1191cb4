using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Configuration contract for real-time protection. Feature flags, list edits and the
    /// modification protection of paths and registry keys all require a Trusted caller. The one
    /// exception is IsFileAccessBlockedNotificationEnabled, whose setter is limited to the
    /// EppService level. Readers carry no attribute. RemoveFromBehaviorExclusionList also carries
    /// no attribute, so any caller may drop a behavior exclusion. The obsolete members at the end
    /// are an older ACL-based protection list that sits alongside the newer Protect and Unprotect
    /// methods. Callers should use the Protect and Unprotect methods, since the obsolete members
    /// are marked for removal.
    /// </summary>
    public interface IRealTimeProtectionConfigurator
    {
        /// <summary>
        /// HostsFileProtection is enabled.
        /// </summary>
        bool IsHostsFileProtectionEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Quarantine is enabled.
        /// </summary>
        bool IsQuarantineEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// ScanNetworkDrives is enabled.
        /// </summary>
        bool IsScanNetworkDrivesEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// ProcessProtection is enabled.
        /// </summary>
        bool IsProcessProtectionEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// FileProtection is enabled.
        /// </summary>
        bool IsFileProtectionEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// BehaviorDetections is enabled.
        /// </summary>
        bool IsBehaviorDetectionsEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Protection Cloud is enabled.
        /// </summary>
        bool IsProtectionCloudScanEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// URL cloud scan is enabled.
        /// </summary>
        bool IsUrlCloudScanEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// NamedPipeProtection is enabled.
        /// </summary>
        bool IsNamedPipeProtectionEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Archive scanning settings.
        /// </summary>
        ArchivesSettings ArchiveSettings { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// File access blocked notification is enabled.
        /// </summary>
        bool IsFileAccessBlockedNotificationEnabled { get; [SecurityAttribute(SecurityLevel.EppService)]set; }
        /// <summary>
        /// Modify the list of filtered file extensions.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void SetFilteredFileExtensions(List<string> extensions);
        /// <summary>
        /// Query the list of filtered file extensions.
        /// </summary>
        List<string> GetFilteredFileExtensions();
        /// <summary>
        /// Query the default filtered file extensions.
        /// </summary>
        List<string> GetDefaultFilteredFileExtensions();
        /// <summary>
        /// Add a persistent protected process.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddPersistentProtectedProcess(string path);
        /// <summary>
        /// Remove a persistent protected process.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemovePersistentProtectedProcess(string path);
        /// <summary>
        /// Check if a given path is in the database.
        /// </summary>
        bool IsPersistentProtectedProcess(string path);
        /// <summary>
        /// Get all persistent protected processes.
        /// </summary>
        List<string> GetPersistentProtectedProcesses();
        /// <summary>
        /// Add a trusted process.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddTrustedProcess(string path);
        /// <summary>
        /// Remove a trusted process.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemoveTrustedProcess(string path);
        /// <summary>
        /// Get all trusted processes.
        /// </summary>
        List<string> GetTrustedProcesses();
        /// <summary>
        /// Add a pipe for online protection.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddProtectedPipe(string pipe);
        /// <summary>
        /// Remove a pipe for online protection.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemoveProtectedPipe(string pipe);
        /// <summary>
        /// Get all pipes for online protection.
        /// </summary>
        List<string> GetProtectedPipes();
        /// <summary>
        /// Protect a file or driver's from unauthorized modification.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        [EppDocumentation(Documentation = @"(Full file path is expected, for example \\ \textHighlight{C:\textbackslash Windows\textbackslash System32\textbackslash Drivers\textbackslash myDriver.sys})")]
        void ProtectPathFromModification(string path);
        /// <summary>
        /// Remove a path from protection list.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        [EppDocumentation(Documentation = @"(Full file path is expected, for example \\ \textHighlight{C:\textbackslash Windows\textbackslash System32\textbackslash Drivers\textbackslash myDriver.sys})")]
        void UnprotectPathFromModification(string path);
        /// <summary>
        /// Get all files or drivers that are protected from unauthorized modification.
        /// </summary>
        List<string> GetPathsProtectedFromModification();
        /// <summary>
        /// Protect a registry key from unauthorized modification.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        [EppDocumentation(Documentation = @"(Full registry path is expected, for example \\ \textHighlight{HKEY_LOCAL_MACHINE\textbackslash SYSTEM\textbackslash CurrentControlSet\textbackslash Services\textbackslash myDriver})")]
        void ProtectRegistryKeyFromModification(string path);
        /// <summary>
        /// Remove a registry key from protection list.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        [EppDocumentation(Documentation = @"(Full registry path is expected, for example \\ \textHighlight{HKEY_LOCAL_MACHINE\textbackslash SYSTEM\textbackslash CurrentControlSet\textbackslash Services\textbackslash myDriver})")]
        void UnprotectRegistryKeyFromModification(string path);
        /// <summary>
        /// Get all registry keys that are protected from unauthorized modification.
        /// </summary>
        List<string> GetRegistryKeysProtectedFromModification();
        /// <summary>
        /// Remove the item from the exclusion list.
        /// Note: Due to code generation restrictions, some attributes, which would otherwise be name/value pairs, are converted to a simplified string-based format.
        /// </summary>
        void RemoveFromBehaviorExclusionList(string exclusionInfo);
        /// <summary>
        /// Get all exclusion entries by session.
        /// </summary>
        List<BehaviorExclusionItem> GetBehaviorExclusionList();
        /// <summary>
        /// Configuration of the Real-Time-Protection has changed.
        /// </summary>
        event EventHandler ConfigurationChanged;
        /// <summary>
        /// Exclusion list of the Real-Time-Protection has changed.
        /// </summary>
        event EventHandler BehaviorExclusionListChanged;

        /// <summary>
        /// Add a path to the protection list with specific rights.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddPathToProtectionList(string path, AccessControlList rights);

        /// <summary>
        /// Remove a path from the protection list.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemovePathFromProtectionList(string path);

        /// <summary>
        /// Get the list of paths that are protected from unauthorized modification.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        List<ProtectedItem> GetProtectedPaths();

        /// <summary>
        /// Add a registry key to the protection list with specific rights.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddRegistryKeyToProtectionList(string fullKeyPath, AccessControlList rights);

        /// <summary>
        /// Remove a registry key from the protection list.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemoveRegistryKeyFromProtectionList(string fullKeyPath);

        /// <summary>
        /// Get the list of registry keys that are protected from unauthorized modification.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        List<ProtectedItem> GetProtectedRegistryKeys();

        /// <summary>
        /// Ransomware protection is enabled.
        /// </summary>
        [Obsolete("This member is EOL since 2024-12-31. It will be removed.")]
        bool IsRansomwareProtectionEnabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
    }
}
