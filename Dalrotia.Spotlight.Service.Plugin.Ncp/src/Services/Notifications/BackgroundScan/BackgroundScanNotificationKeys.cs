/*
 * Holds the key string for the AvPro background scan notification.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal static class BackgroundScanNotificationKeys
    {
        public const string AvPro = "background_scan_notification.avpro";
    }
}
