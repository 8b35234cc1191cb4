/*
 * Declares the contracts of an endpoint protection service exposed through MessageRpc.Net, plus
 * the enums passed across those calls. Each interface groups one area: scanner exclusions,
 * real-time protection, system notifications, trusted process launching, uninstall, and updates.
 * Security attributes mark which callers may invoke a member, sometimes with a named permission
 * string. Several interfaces also raise events that carry these enums or other payload types to
 * subscribers.
 */
namespace Dalrotia.EndpointProtection
{
    using MessageRpc.Net;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reading the exclusion lists has no Security attribute, while every add and remove is limited
    /// to ThisProcess.
    /// </summary>
    public interface IScannerConfigurator
    {
        List<string> GetExcludedPaths();
        [Security(MessageRpc.Net.SecurityLevel.ThisProcess)]
        void AddExcludedPath(string path);
        [Security(MessageRpc.Net.SecurityLevel.ThisProcess)]
        void RemoveExcludedPath(string path);

        List<string> GetExcludedProcesses();
        [Security(MessageRpc.Net.SecurityLevel.ThisProcess)]
        void AddExcludedProcess(string process);
        [Security(MessageRpc.Net.SecurityLevel.ThisProcess)]
        void RemoveExcludedProcess(string process);

        event EventHandler ConfigurationChanged;
    }

    /// <summary>
    /// Start carries no Security attribute, while Stop is limited to ThisProcess.
    /// </summary>
    public interface ISentryProtection
    {
        void Start();

        [Security(MessageRpc.Net.SecurityLevel.ThisProcess)]
        void Stop();

        bool IsActive();

        event EventHandler<ProtectionStatus> StatusChanged;
        event EventHandler<SentryProtectionAlert> OnSentryAlert;
    }

    /// <summary>
    /// Each notifier has its own Active flag next to the events for USB arrival, process start and
    /// process exit.
    /// </summary>
    public interface ISystemEvents
    {
        bool UsbNotifierActive { get; set; }
        bool ProcessStartNotifierActive { get; set; }
        bool ProcessExitNotifierActive { get; set; }
        event EventHandler<UsbDeviceItem> DeviceArrival;

        event EventHandler<ProcessInfoOnStart> ProcessStart;
        event EventHandler<ProcessInfoOnExit> ProcessExit;
    }

    public interface ITrustedProcessLauncher
    {
        bool IsTrustedProcess(uint pid);

        /// <summary>
        /// Needs the MessageWithCallbackPermission level together with the "sdk.untrustprocess"
        /// permission, while IsTrustedProcess and LaunchTrustedProcess carry no Security attribute.
        /// </summary>
        [Security(SecurityLevel.MessageWithCallbackPermission, "sdk.untrustprocess")]
        void UntrustProcess(uint pid);
        int LaunchTrustedProcess(string path, string parameters, int token, int tokenOwnerPid);
    }

    public interface IUninstaller
    {
        /// <summary>
        /// Both uninstall entry points need a trusted process holding "sdk.secureuninstall", and
        /// both set a response timeout of 600000.
        /// </summary>
        [Security(SecurityLevel.TrustedProcess, "sdk.secureuninstall")]
        [ResponseTimeout(600000)]
        int InvokeUninstall();

        [Security(SecurityLevel.TrustedProcess, "sdk.secureuninstall")]
        [ResponseTimeout(600000)]
        int InvokeUninstallWithCacParameter(string cacParameter);

        /// <summary>
        /// Limited to ThisProcess and also named by the "sdk.makeDump" permission.
        /// </summary>
        [Security(SecurityLevel.ThisProcess, "sdk.makeDump")]
        int SaveDump();
    }

    public interface IUpdater
    {
        bool IsUpdateRunning();
        bool StartUpdate(string downloadServer, bool forceUpdate);
        DateTime LastSuccessfulUpdate();

        /// <summary>
        /// StatusChanged and UpdateFinished are marked EventsOrder.Ordered, but RebootNeeded is
        /// not.
        /// </summary>
        [Events(EventsOrder.Ordered)]
        event EventHandler<UpdateStatus> StatusChanged;

        [Events(EventsOrder.Ordered)]
        event EventHandler<UpdateResult> UpdateFinished;
        event EventHandler RebootNeeded;
    }

    /// <summary>
    /// Values are the IANA protocol numbers, so casting to int gives 6 for TCP and 17 for UDP.
    /// </summary>
    public enum IanaProtocol
    {
        Tcp = 6,
        Udp = 17
    }

    public enum IdsIncidentType
    {
        PortScan = 0,
    }

    public enum IdsRuleAction
    {
        Allow = 0,
        Block = 1,
        AllowTemp = 2,
        BlockTemp = 3,
    }

    public enum IpFamily
    {
        IPv4,
        IPv6
    }

    /// <summary>
    /// Default is an alias of Information, so both equal 1. Off sits at 10, above every other
    /// level.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Information = 1,
        Default = Information,
        Warning = 2,
        Error = 3,
        Off = 10
    }

    public enum PredefinedScans
    {
        ActiveProcess = 1,
        QuickSystem = 2,
        Registry = 3,
        WindowsTask = 4,
        FullSystem = 5,
        LocalDrives = 6
    }

    public enum ProtectionStatus
    {
        Inactive = 0,
        Active = 1
    }

    public enum QuaType
    {
        File = 0,
        Email = 1,
        Url = 2
    }

    public enum RtpScanResult
    {
        Clean = 0,
        Malware = 1,
        Error = 2,
    }

    public enum RuleApplicationCategory
    {
        SystemCategory = 1,
        UserCategory = 2,
    }

    public enum RuleSource
    {
        User = 1,
        Firewall = 2,
    }

    public enum RuleType
    {
        AppType = 1,
        UndefinedType = 100,
    }

    public enum ScanStatus
    {
        Running = 0,
        Stopped = 1,
        Finished = 2,
        Error = 3,
        Paused = 4,
        PreparingToPause = 5
    }

    /// <summary>
    /// Success and SuccessReloadNeeded have the same numbers, 0 and 1, as the first two
    /// UpdateResult members.
    /// </summary>
    public enum UpdateLicenseResult
    {
        Success = 0,
        SuccessReloadNeeded = 1,
    }

    /// <summary>
    /// Values after Success are implicit and count up by one, so SuccessReloadNeeded is 1 and
    /// UpdateBackupError is 9.
    /// </summary>
    public enum UpdateResult
    {
        Success = 0,
        SuccessReloadNeeded,
        DownloadError,
        UpdateAlreadyRunning,
        EndpointProtectionServiceBusy,
        InternalError,
        NoSpaceOnDevice,
        EngineVdfDownloadError,
        EngineVdfInternalError,
        UpdateBackupError
    }
}
