/*
 * Gives the antivirus's overall protection state as one number; four protection modules each have
 * disabled, stopped and unknown values, and three have a snoozed value.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    /// <summary>
    /// Values are not contiguous: 18 to 20 and 22 to 32 are unused, so stored numbers must be
    /// mapped by value.
    /// </summary>
    public enum AntivirusOverallStatus
    {
        /// <summary>
        /// ComputerSecure is 0, so a default-initialised value reads as secure, not as None.
        /// </summary>
        ComputerSecure = 0,
        UpdateError = 1,
        /// <summary>
        /// Disabled, stopped and unknown each form a block of four in the same module order: Guard,
        /// WebGuard, MailGuard, Firewall.
        /// </summary>
        GuardDisabled = 2,
        WebGuardDisabled = 3,
        MailGuardDisabled = 4,
        FirewallDisabled = 5,
        GuardStopped = 6,
        WebGuardStopped = 7,
        MailGuardStopped = 8,
        FirewallStopped = 9,
        GuardUnknown = 10,
        WebGuardUnknown = 11,
        MailGuardUnknown = 12,
        FirewallUnknown = 13,
        LicenseError = 14,
        MultipleServiceError = 15,
        RestartRequired = 16,
        UpdateAvailable = 17,
        UnexpectedError = 21,
        GuardSnoozed = 33,
        WebGuardSnoozed = 34,
        MailGuardSnoozed = 35,
        /// <summary>
        /// From here values are implicit and count on from 35, so None is 36 and UpdateFilterFailed
        /// is 56; inserting or reordering a member renumbers every later one.
        /// </summary>
        None,
        Ok,
        Misconfigured,
        RealTime,
        Web,
        WebAndRealTime,
        Comprehensive,
        GuardOff,
        WebGuardOff,
        OneModuleOff,
        AntivirusGuardIsTurnedOff,
        MailGuardIsTurnedOff,
        WebGuardIsTurnedOff,
        RebootPending,
        NotProtectedByAntivirusService,
        NotProtectedByMailShield,
        NotProtectedByWebShield,
        ProductSuspended,
        UpdateFailed,
        UpdateEngineFailed,
        UpdateFilterFailed
    }
}
