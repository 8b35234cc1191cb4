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
        Immediate, Immediately, Repeating, OncePerSession, OncePerInstall, OncePerUser, OncePerConfiguredPeriod, OncePerCampaign,
        ModerateLow, Moderate, High, Highest, Product, CampaignInformational, CampaignPromotional
    }
}
