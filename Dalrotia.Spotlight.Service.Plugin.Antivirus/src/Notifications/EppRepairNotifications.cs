/*
 * Raises repair-status notifications for the endpoint protection repair flow. Each Show method
 * passes a fixed trigger name to FireNotification, which withdraws the trigger it raised last and
 * then raises the new one, so a later state replaces the earlier one.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(INotifications))]
    class EppRepairNotifications : BaseNotificationProvider, INotifications
    {
        /// <summary>
        /// Only one repair notification is visible at a time. The previous one is cancelled before
        /// the next is created.
        /// </summary>
        private Trigger _pendingNotification;

        public void ShowRepairInProgress()
        {
            FireNotification("epp_repair_in_progress");
        }

        public void ShowRepairFailed()
        {
            FireNotification("epp_repair_failed");
        }

        public void ShowRebootRequired()
        {
            FireNotification("epp_repair_reboot_required");
        }

        public void ShowSuccess()
        {
            FireNotification("epp_repair_succeeded");
        }

        void FireNotification(string triggerName)
        {
            // On the first call there is no earlier trigger, so nothing is cancelled.
            if (_pendingNotification != null)
            {
                RaiseTriggerCancelled(_pendingNotification);
            }

            // Only this method assigns the field and it never resets it to null, so every later
            // call cancels the trigger stored here.
            _pendingNotification = Trigger.Create(triggerName);
            RaiseTriggerCreated(_pendingNotification);
        }
    }
}
