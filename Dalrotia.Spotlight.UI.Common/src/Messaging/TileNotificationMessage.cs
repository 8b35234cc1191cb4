/*
 * Carries a view key and whether a tile notification should be shown for it.
 */
namespace Dalrotia.Spotlight.UI.Common.Messaging
{
    public class TileNotificationMessage
    {
        public string ProxyViewKey { get; set; }
        public bool ShowNotification { get; set; }
    }
}
