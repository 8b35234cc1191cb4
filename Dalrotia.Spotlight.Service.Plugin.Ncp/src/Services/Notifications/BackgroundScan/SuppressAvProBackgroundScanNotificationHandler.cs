/*
 * Handles the "dont_show_again" notification action by suppressing the AvPro background scan
 * notification key. CanHandle looks only at the action command and ignores the trigger. Handle
 * suppresses the same fixed key whatever action or trigger it receives.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class SuppressAvProBackgroundScanNotificationHandler : INotificationActionHandler
    {
        private readonly INotificationSuppressor _notificationSuppressor;

        public SuppressAvProBackgroundScanNotificationHandler(INotificationSuppressor notificationSuppressor)
        {
            _notificationSuppressor = notificationSuppressor;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            return action.Command == "dont_show_again";
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // This key is the same string that ShowAvProBackgroundScanNotificationCondition checks
            // in its suppression test.
            _notificationSuppressor.Suppress("background_scan_notification.avpro");
        }
    }
}
