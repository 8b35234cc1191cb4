/*
 * Ranks notification scheduling in seven levels, Optional 0 through Fatal 6. The remaining names
 * are aliases of those levels.
 */
namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    /// <summary>
    /// Implicit numbering; the member order sets each member's value.
    /// </summary>
    public enum ScheduleType
    {
        Optional,
        Queue,
        Significant,
        Instant,
        Important,
        Critical,
        Fatal,
        ModerateLow = Optional,
        Moderate = Queue,
        High = Significant,
        Highest = Instant,
        Product = Important,
        CampaignInformational = Critical,
        CampaignPromotional = Fatal,
        Immediate = Instant,
        Immediately = Instant,
        /// <summary>
        /// The once-per and repeating names all equal Important (4), so the value alone cannot tell
        /// them apart.
        /// </summary>
        OncePerSession = Important,
        Repeating = Important,
        OncePerInstall = Important,
        OncePerConfiguredPeriod = Important,
        OncePerUser = Important,
        OncePerCampaign = Fatal
    }
}
