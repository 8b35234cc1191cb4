/*
 * Numbers the worker tasks; later members are aliases that reuse an earlier value, so several
 * names map to one task.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Interface.Worker
{
    public enum WorkerTaskId
    {
        SendInstallEvent = 0,
        BeforeUninstall = 1,
        JunkScanner = 2,
        RegistryScanner = 3,
        RegistryResolver = 4,
        PrivacyScanner = 5,
        MsiScanner = 6,
        RecycleScanner = 7,
        Cleaner = 8,
        CookiesScanner = 9,
        CookiesResolver = 10,
        StartOpswatSdkClient = 11,
        DelayedStartup = 12,
        LaunchApp = 13,
        SchedulerTest = 14,
        RevertStartupOptimization = 15,
        DuplicateFilesScanner = 16,
        WriteUmh = 17,
        FallbackTelemetry = 18,
        HandleServiceControlManagerEvent = 19,
        ServiceWatchdog = 20,
        CrashCollector = 21,
        HandleServiceStartFailure = 22,
        RelaunchSecurityApp = 23,
        Optimizer = 24,
        /// <summary>
        /// Because values repeat from here on, ToString and Enum.GetName may return either name for
        /// the same number, so compare members by value, not by name.
        /// </summary>
        SystemSpeedupCleaner = Cleaner,
        // The delayed-startup runner, which the startup-helper autorun entry starts.
        SystemSpeedupDelayedStartupRunner = DelayedStartup,
        TaskOptimizerScheduledStartup = DelayedStartup,
        TaskOptimizerDelayedLaunch = LaunchApp,
        // The scheduled-startup item that tells whether the task scheduler runs delayed items.
        SecurityTestScheduledStartup = SchedulerTest,
        DuplicateFileFinder = DuplicateFilesScanner,
        // The service relaunch (HostRelaunchHelperService starts "RelaunchSecurityApp [/ServiceOnly]").
        RestartSpotlightService = RelaunchSecurityApp,
        /// <summary>
        /// A distinct value, not an alias; 25 through 31 have no member, so casting those numbers
        /// gives an unnamed value.
        /// </summary>
        ServiceFailureActions = 32,
        SystemSpeedupCookiesScan = CookiesScanner,
        SystemSpeedupCookiesResolve = CookiesResolver,
        OpswatSdkClient = StartOpswatSdkClient,
        TestScheduler = SchedulerTest,
        DuplicateFileScanner = DuplicateFilesScanner,
        /// <summary>
        /// Enum.Parse accepts either the alias or the first name and yields the same value; for
        /// example, CrashCollection and CrashCollector both give 21.
        /// </summary>
        CrashCollection = CrashCollector
    }
}
