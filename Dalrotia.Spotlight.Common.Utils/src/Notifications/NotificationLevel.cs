namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    /// <summary>
    /// Which notifications the user gets: all of them, or only alerts; Disabled is what the NCP
    /// product record reports for a licence without notifications.
    /// </summary>
    public enum NotificationLevel
    {
        All,
        Alert,
        Disabled
    }
}
