/*
 * Identifies what runs a scheduled task, with explicit values 0 to 22, so reordering members
 * doesn't change any number. A member added after SpeedupForceUpdate would take 23, keeping every
 * existing value.
 */
namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    public enum TaskExecutor
    {
        ProductUpdate = 0,
        Heartbeat = 1,
        AvScan = 2,
        AvSchedulerJob = 3,
        SwuScan = 4,
        SwuUpdate = 5,
        VerifyLicenseExpirationTrigger = 6,
        MarketingTrigger = 7,
        UpdateAppInstances = 8,
        AvUpdate = 9,
        Ncp = 10,
        VerifyTrialLicenseTrigger = 11,
        BgLicenseUpdate = 12,
        TradeComplianceCheck = 13,
        UpdateDevice = 14,
        LegacyAvSettingsExtractor = 15,
        CleanUpInstallers = 16,
        BackgroundScan = 17,
        NcpStartup = 18,
        DailyNcpTrigger = 19,
        RepairSfWUpdater = 20,
        ScheduledSmartScan = 21,
        SpeedupForceUpdate = 22
    }
}
