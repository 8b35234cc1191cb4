/*
 * Shows the user one of four notices for a repair: in progress, failed, reboot required or
 * success.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Repair
{
    internal interface INotifications
    {
        void ShowRepairInProgress();

        void ShowRepairFailed();

        void ShowRebootRequired();

        void ShowSuccess();
    }
}
