namespace Dalrotia.Spotlight.UI.Common.Enumerations
{
    public enum NotificationType
    {
        Info,
        Warning,
        Error,
        Restart,
        Good,
    }
}
