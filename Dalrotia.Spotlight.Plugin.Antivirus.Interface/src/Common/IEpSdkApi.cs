using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Quarantine;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    /// <summary>
    /// Holds all engine API handles; Initialize must run before the properties are used, and
    /// Dispose releases the connection.
    /// </summary>
    public interface IEndpointProtectionProxy : IDisposable
    {
        void Initialize(IEndpointProtectionInfo endpointProtection, IReconnectingClient reconnectingClient);

        IEpSdkClient Client { get; }

        IEpSdkApi Api { get; }

        IEpSdkConfiguratorApi ConfiguratorApi { get; }

        IRealTimeProtectionConfiguratorApi RealTimeProtectionConfiguratorApi { get; }

        IAmsiApi AmsiApi { get; }

        IFirewallApi FirewallApi { get; }

        IFirewallConfiguratorApi FirewallConfiguratorApi { get; }

        INetProtectionApi NetProtectionApi { get; }

        INetProtectionConfiguratorApi NetProtectionConfiguratorApi { get; }

        IProductInformationApi ProductInformationApi { get; }

        IQuarantineApi QuarantineApi { get; }

        IRealTimeProtectionApi RealTimeProtectionApi { get; }

        IScannerApi ScannerApi { get; }

        IScannerConfiguratorApi ScannerConfiguratorApi { get; }

        ISystemEventsApi SystemEventsApi { get; }

        ISystemEventsConfiguratorApi SystemEventsConfiguratorApi { get; }

        IUpdaterApi UpdaterApi { get; }
    }

    // Series of APIs that provide information about the EP
    public interface IEpSdkApi
    {
        event EventHandler Connected;

        /// <summary>
        /// Calls wrap engine errors in a Result instead of throwing.
        /// </summary>
        Result<TOut, EpSdkError> Invoke<TOut>(Func<TOut> action);

        /// <summary>
        /// The recorder lets the action send messages under trusted-client rules.
        /// </summary>
        Result<TOut, EpSdkError> InvokeAsTrusted<TOut>(Func<IEpSdkMessageRecorder, TOut> action);

        /// <summary>
        /// Like InvokeAsTrusted, but the recorded calls go through with UAC elevation.
        /// </summary>
        Result<TOut, EpSdkError> InvokeAsAdmin<TOut>(Func<IEpSdkMessageRecorder, TOut> action);
    }

    public interface IEpSdkMessageRecorder
    {
        // if the client is trusted, only one call is allowed as follows
        // the message is discarded unless:
        // TrustedIndependentUiSignal, TrustedIndependentExecutable,
        // TrustedIndependentExecutableCustom, TrustedIndependentUiSignalCustom
        bool SendCallsWithoutUacForTrustedClients(JObject obj);

        // this calls are forwarded, no matter what's the trust config of the client
        // and UAC is issued
        bool SendCallsWithOnlyOneUac(JObject obj);
    }
    /// <summary>
    /// Raw connection to the engine; OnUnexpectedDisconnect fires on a drop not asked for.
    /// </summary>
    public interface IEpSdkClient : IDisposable
    {
        event EventHandler OnConnected;

        event EventHandler OnUnexpectedDisconnect;

        bool IsConnected();

        /// <summary>
        /// timeout bounds how long the attempt waits.
        /// </summary>
        void Connect(int timeout);
    }

    [Serializable]
    public enum AntivirusLogLevel
    {
        Info,
        Warning,
        Debug,
        Off,
        Error,
        Disabled,
        AllFiles,
        InfectedFiles,
        PlusSuspiciousFiles
    }

    /// <summary>
    /// Engine settings: logging, product type, license and threat categories.
    /// </summary>
    public interface IEpSdkConfiguratorApi
    {
        // can access log settings
        Result<AntivirusLogLevel, EpSdkError> GetLogLevel();

        Result<bool, EpSdkError> SetLogLevel(AntivirusLogLevel level);

        /// <summary>
        /// Maximum size of the engine log file.
        /// </summary>
        Result<ulong, EpSdkError> GetLogMaxFileSize();

        Result<bool, EpSdkError> SetLogMaxFileSize(ulong size);

        // can manage product flavor
        Result<string, EpSdkError> GetProductType();

        Result<bool, EpSdkError> SetProductType(string type);

        Result<bool, EpSdkError> UpdateLicense(string newLicensePath);

        // can manage with threat categories
        Result<System.Collections.Generic.List<ThreatCategory>, EpSdkError> GetThreatCategories();

        Result<bool, EpSdkError> SetThreatCategories(System.Collections.Generic.List<ThreatCategory> threatCategories);
    }

    /// <summary>
    /// Values are explicit and numbered from 2; keep them, as they match engine codes.
    /// </summary>
    public enum MaliciousWebCategory
    {
        Malware = 2,
        Phishing = 3,
        Spam = 4,
        Pua = 5,
        Pua2 = 6,
        UnwantedSearchEngine = 7,
    }

    /// <summary>
    /// Version numbers of the SDK, engine and virus definitions.
    /// </summary>
    public interface IProductInformationApi
    {
        Result<Version, EpSdkError> SdkVersion { get; }

        Result<Version, EpSdkError> EngineVersion { get;  }

        Result<Version, EpSdkError> VdfVersion { get; }
    }

    /// <summary>
    /// On-demand scanner; events run from total count through file results to the final statistic.
    /// </summary>
    public interface IScannerApi : IDisposable
    {
        event EventHandler<ScanStatus> StatusChanged;

        event EventHandler<System.UInt64> TotalAmountOfFilesToBeScannedCalculated;

        event EventHandler<string> CurrentScannedFileChanged;

        event EventHandler<FileItem> FileScanFinished;

        event EventHandler<RemediationItem> RemediationFinished;

        event EventHandler<ScanStatistic> ScanSessionFinished;

        Result<ScanConfiguration, EpSdkError> GetDefaultConfiguration();

        // start an on-demand scan of the provided folders with configured scan-options
        Result<bool, EpSdkError> StartCustomized(
            List<PredefinedScans> predefinedScans, List<string> paths, ScanConfiguration scanConfiguration);

        /// <summary>
        /// Stops the running on-demand scan.
        /// </summary>
        Result<bool, EpSdkError> Stop();
    }

    /// <summary>
    /// Outcome codes of an engine call.
    /// </summary>
    [Serializable]
    public enum ReturnCode
    {
        Success,
        NotInstalled,
        NotConnected,
        ConnectionTimeout,
        OperationCanceledByUser,
        UnexpectedError,
        BlockedforPopupwithoutUser,
        ServiceNotAvailable,
        AccessDenied,
        RemoteException,
        EpNotInstalled,
        CannotConnect,
        Timeout,
        OtherError,
        RequestTimedOut
    }

    [Serializable]
    public enum ProtectionStatus
    {
        Inactive,
        Active,
        On = Active
    }

    /// <summary>
    /// Engine signature updater; StatusChanged may carry no status.
    /// </summary>
    public interface IUpdaterApi
    {
        event EventHandler<Maybe<UpdateStatus>> StatusChanged;

        event EventHandler<UpdateResult> UpdateFinished;

        event EventHandler RebootNeeded;

        Result<bool, EpSdkError> IsUpdateRunning();

        Result<System.DateTime, EpSdkError> LastSuccessfulUpdate();

        /// <summary>
        /// downloadServer chooses the source; forceUpdate is passed through to the engine.
        /// </summary>
        Result<bool, EpSdkError> StartUpdate(string downloadServer, bool forceUpdate);
    }

    /// <summary>
    /// Engine quarantine; ItemRemoved carries the removed item id.
    /// </summary>
    public interface IQuarantineApi
    {
        event EventHandler<QuarantineItem> ItemAdded;

        event EventHandler<string> ItemRemoved;

        Result<System.Collections.Generic.List<QuarantineItem>, EpSdkError> GetItems();

        /// <summary>
        /// Ids from QuarantineItem.Id.
        /// </summary>
        Result<bool, EpSdkError> Delete(System.Collections.Generic.List<string> items);

        Result<bool, EpSdkError> Restore(System.Collections.Generic.List<string> items);
    }


    /// <summary>
    /// Firewall rules and IDS rules; IDS rules are separate from the app rules.
    /// </summary>
    public interface IFirewallConfiguratorApi
    {
        event EventHandler ConfigurationChanged;

        event EventHandler IdsChanged;

        /// <summary>
        /// Trusted variants go through the trusted-client path.
        /// </summary>
        Result<bool, EpSdkError> EnableEngineAsTrusted();

        Result<bool, EpSdkError> DisableEngineAsTrusted();

        Result<string, EpSdkError> GetConnectionName();

        Result<bool, EpSdkError> GetAutoAllowTrustedApps();

        Result<bool, EpSdkError> SetAutoAllowTrustedApps(bool state);

        Result<bool, EpSdkError> GetAutoBlockIntruders();

        Result<bool, EpSdkError> SetAutoBlockIntruders(bool state);

        Result<System.Collections.Generic.List<FirewallRule>, EpSdkError> GetRules();

        Result<System.Collections.Generic.List<IpRule>, EpSdkError> IdsGetRules();

        Result<string, EpSdkError> IdsGetRuleDetails(string ruleId);

        // multiple rules are possible to be added - ip/domain
        Result<bool, EpSdkError> IdsAddRule(IpRule rule);

        Result<bool, EpSdkError> IdsRemoveRules(System.Collections.Generic.List<string> ruleIds);

        Result<bool, EpSdkError> IdsClearRules();

        Result<string, EpSdkError> GetRuleDetails(string ruleId);

        Result<bool, EpSdkError> AddRule(FirewallRule rule);

        Result<bool, EpSdkError> UpdateRule(FirewallRule rule);

        Result<bool, EpSdkError> RemoveRule(string ruleId);

        Result<bool, EpSdkError> ClearRules();

        // used usually when adding IDS ip rules
        Result<bool, EpSdkError> IdsValidateRemoteAddress(string remoteAddress);

        /// <summary>
        /// Sends the user's answer to an AppInspected alert.
        /// </summary>
        Result<bool, EpSdkError> ApplyInspectAnswer(InspectAnswer answer);

        Result<bool, EpSdkError> ApplyInspectAnswerAsTrusted(InspectAnswer answer);
    }

    /// <summary>
    /// Firewall runtime; AppInspected needs a user answer, IpAlert only logs.
    /// </summary>
    public interface IFirewallApi
    { 
        event EventHandler<ProtectionStatus> StatusChanged;

        // firewall incident requires ui action - block or allow
        event EventHandler<FirewallAlert> AppInspected;

        // incident is to be written in the firewall log - NO action needed on the UI side
        event EventHandler<IpAlert> IpAlert;

        Result<bool, EpSdkError> IsActive();

        Result<bool, EpSdkError> Start();

        Result<bool, EpSdkError> Stop();

        Result<FirewallRuntimeInfo, EpSdkError> GetRuntimeInfo();
    }

    /// <summary>
    /// Values are explicit; keep them stable.
    /// </summary>
    public enum InstallationStatus
    {
        NotInstalled=0,
        AlreadyInstalled=1,
        Installing=2,
        Success=3,
        SuccessRestartRequired=4,
        DownloadFailed=5,
        Error=6,
        ErrorRestartRequired=7,
        NotStarted = 8,
        InProgress = 9,
        Installed = 10,
        RestartRequired = 11,
        ReinstallationRequired = 12,
        SuccessWithUninstallError = 13
    }

    /// <summary>
    /// Specific contract for Net protection configurator
    /// </summary>
    public interface INetProtectionConfiguratorApi
    {
        event EventHandler ConfigurationChanged;
        /// <summary>
        /// Checks for ssl interception.
        /// </summary>
        /// <returns>true if ssl interception is enabled, false otherwise</returns>
        Result<bool, EpSdkError> GetSslInterception();

        /// <summary>
        /// Sets the ssl interception.
        /// </summary>
        /// <param name="enabled">true for enable, false for disable</param>
        /// <returns>the status of the enable operation</returns>
        Result<bool, EpSdkError> SetSslInterception(bool enabled);

        /// <summary>
        /// Gets the allowed domains.
        /// </summary>
        /// <returns>a list with all allowed domains</returns>
        Result<List<string>, EpSdkError> GetAllowedDomains();

        /// <summary>
        /// Adds a domain to the allowed domain list.
        /// </summary>
        /// <param name="domain">the domain to be added</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> AddAllowedDomain(string domain);

        /// <summary>
        /// Removes a domain from the allowed domain list.
        /// </summary>
        /// <param name="domain">the domain to be removed</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> RemoveAllowedDomain(string domain);

        /// <summary>
        /// Modifies a domain to the allowed domain list.
        /// </summary>
        /// <param name="domain">the domain to be modified</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> ModifyAllowedDomain(string domain);

        /// <summary>
        /// Gets the disallowed domains.
        /// </summary>
        /// <returns>a list with all denied domains</returns>
        Result<List<string>, EpSdkError> GetDeniedDomains();

        /// <summary>
        /// Adds a domain to the denied domain list.
        /// </summary>
        /// <param name="domain">the domain to be added</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> AddDeniedDomain(string domain);

        /// <summary>
        /// Removes a domain from the denied domain list.
        /// </summary>
        /// <param name="domain">the domain to be removed</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> RemoveDeniedDomain(string domain);

        /// <summary>
        /// Modifies a domain to the denied domain list.
        /// </summary>
        /// <param name="domain">the domain to be modified</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> ModifyDeniedDomain(string domain);

        /// <summary>
        /// Removes all domains (Allowed/Denied).
        /// </summary>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> RemoveAllDomains(List<string> allowedDomains, List<string> deniedDomains);

        /// <summary>
        /// Gets the allowed applications.
        /// </summary>
        /// <returns>a list with all allowed apps</returns>
        Result<List<string>, EpSdkError> GetAllowedApps();

        /// <summary>
        /// Adds an app to allowed app list.
        /// </summary>
        /// <param name="path">the app path to be added</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> AddAllowedApp(string path);

        /// <summary>
        /// Removes an application from allowed application list.
        /// </summary>
        /// <param name="path">the path of the application to be removed</param>
        /// <returns>result of the operation</returns>
        Result<bool, EpSdkError> RemoveAllowedApp(string path);

        /// <summary>
        /// Configures the blocking pages, for download, web content and malware.
        /// </summary>
        /// <param name="aucPage">AUC blocking page, can be empty for default page</param>
        /// <param name="blacklistPage">denied domain blocking page, can be empty for default page</param>
        /// <param name="downloadPage">malicious file blocking page, can be empty for default page</param>
        Result<bool, EpSdkError> ConfigureBlockingPages(string aucPage, string blacklistPage, string downloadPage);
    }

    /// <summary>
    /// Specific contract for Net protection API
    /// </summary>
    public interface INetProtectionApi
    {
        /// <summary>
        /// Web protection runtime; events report blocked or matched web activity.
        /// </summary>
        event EventHandler<ProtectionStatus> StatusChanged;
        event EventHandler<InfoOnDomainBlacklisted> DomainBlacklisted;
        event EventHandler<InfoOnFileDetected> FileDetected;
        event EventHandler<InfoOnWebContentCategoryMatch> WebContentCategoryMatch;
        event EventHandler<InfoOnInvalidCertificate> InvalidCertificate;

        Result<bool, EpSdkError> IsActive();
        Result<bool, EpSdkError> StartProtection();
        Result<bool, EpSdkError> StopProtection();
        /// <summary>
        /// Stops web protection through the trusted-client path.
        /// </summary>
        Result<bool, EpSdkError> StopProtectionAsTrusted();
    }

    /// <summary>
    /// finishedAction runs when solving ends; its two flags are set by the implementation.
    /// </summary>
    public interface IProblemSolver
    {
        void SolveProblems(AntivirusOverallStatus status, Action<bool, bool> finishedAction);
    }

    /// <summary>
    /// Tells which protection modules can be used; Updated fires when that changes.
    /// </summary>
    public interface IProtectionModulesAvailability
    {
        event EventHandler Updated;

        bool IsAvailable(Arguments.AntivirusModule module);
    }

    /// <summary>
    /// Factory to create legacy protection module availability
    /// </summary>
    public interface ILegacyProtectionModulesAvailabilityFactory
    {
        IProtectionModulesAvailability Create();
    }

    /// <summary>
    /// Specific contract for real time protection API.
    /// </summary>
    public interface IRealTimeProtectionApi
    {
        /// <summary>
        /// Real-time protection; BehaviorDetection needs an answer through
        /// SetActionForBehaviorDetection.
        /// </summary>
        event EventHandler<Spotlight.Plugin.Antivirus.Interface.Common.Rtp.RtpScanItem> MalwareDetected;
        event EventHandler<RemediationItem> RemediationFinished;
        event EventHandler<BehaviorDetection> BehaviorDetection;
        event EventHandler<ProtectionStatus> StatusChanged;
        event EventHandler QuickScanNeeded;
        Result<bool, EpSdkError> IsActive();
        Result<bool, EpSdkError> SetActionForBehaviorDetection(string behaviorDetectionId, ActionOnDetection action);
        /// <summary>
        /// Permanently ignores the behavior detection with this id.
        /// </summary>
        Result<bool, EpSdkError> SetIgnoreAlwaysForBehaviorDetection(string behaviorDetectionId);
        Result<bool, EpSdkError> StartProtection();
        Result<bool, EpSdkError> StopProtection();
    }

    /// <summary>
    /// Settings of real-time protection, including protected paths and registry keys.
    /// </summary>
    public interface IRealTimeProtectionConfiguratorApi
    {
        event EventHandler ConfigurationChanged;

        event EventHandler BehaviorExclusionListChanged;

        Result<bool, EpSdkError> GetScanNetworkDrivesEnabled();

        Result<bool, EpSdkError> SetScanNetworkDrivesEnabled(bool enabled);

        /// <summary>
        /// Engine defaults, for resetting the filtered extension list.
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
        /// rights set the access allowed on the protected path.
        /// </summary>
        Result<bool, EpSdkError> AddPathToProtectionList(string path, AccessControlList rights);

        Result<bool, EpSdkError> RemovePathFromProtectionList(string path);

        Result<List<string>, EpSdkError> GetProtectedRegistryKeys();

        Result<bool, EpSdkError> AddRegistryKeyToProtectionList(string fullKeyPath, AccessControlList rights);
    }

    /// <summary>
    /// Connection that restores itself; Connected fires after each reconnect.
    /// </summary>
    public interface IReconnectingClient
    {
        event EventHandler Connected;

        bool IsConnected { get; }
    }

    /// <summary>
    /// Paths and processes left out of on-demand scans.
    /// </summary>
    public interface IScannerConfiguratorApi
    {
        Result<List<string>, EpSdkError> GetExcludedPaths();

        Result<bool, EpSdkError> AddExcludedPath(string path);

        Result<bool, EpSdkError> RemoveExcludedPath(string path);

        Result<bool, EpSdkError> AddExcludedPaths(List<string> paths);

        // Scanner settings
        Result<List<string>, EpSdkError> GetExcludedProcesses();

        Result<bool, EpSdkError> AddExcludedProcess(string process);

        Result<bool, EpSdkError> RemoveExcludedProcess(string process);

        Result<bool, EpSdkError> AddExcludedProcesses(List<string> processes);
    }

    /// <summary>
    /// Turns the USB device notifier on or off.
    /// </summary>
    public interface ISystemEventsConfiguratorApi
    {
        Result<bool, EpSdkError> SetUsbNotifier(bool enabled);

        Result<bool, EpSdkError> GetUsbNotifier();
    }

    public interface ISystemEventsApi
    {
        // notifications about usbDevice activity
        event EventHandler<UsbDevice> UsbDeviceAttached;
    }
}
