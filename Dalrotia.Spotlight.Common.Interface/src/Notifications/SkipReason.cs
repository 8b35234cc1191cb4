namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    /// Reasons for skipping, in numbered bands: 2 to 7 general, 102 for duplicates, 201 and 202 for
    /// disabled guards, 301 and 302 for domain list changes. No member is 0, so an unset SkipReason
    /// matches none of them.
    /// </summary>
    public enum SkipReason : int
    {
        Replaced                                = 2,
        Disabled                                = 3,
        ConfigurationChanged                    = 4,
        NotInserted                             = 5,
        Merged                                  = 6,
        NotSupported                            = 7,

        DuplicateNotification                   = 102,

        GuardDisabled                           = 201,
        WebGuardDisabled                        = 202,

        DomainWasWhitelisted                    = 301,
        DeniedDomainRemovedFromBlacklisted      = 302
    }
}
