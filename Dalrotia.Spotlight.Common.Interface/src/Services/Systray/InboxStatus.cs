namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    /// <summary>
    /// The state of the in-product message inbox that the tray icon shows.
    /// </summary>
    public class InboxStatus
    {
        public int UnreadMessageCount { get; set; }
    }
}
