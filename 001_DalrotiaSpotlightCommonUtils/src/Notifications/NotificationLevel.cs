namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    /// <summary>
    /// Which notifications the user gets: all of them, or only alerts.
    /// </summary>
    public enum NotificationLevel
    {
        All,
        Alert
    }
}
