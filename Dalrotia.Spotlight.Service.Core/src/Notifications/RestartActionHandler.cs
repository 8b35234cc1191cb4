/*
 * Reboots the machine for any notification action whose command is exactly "restart_computer".
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Reboot;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class RestartActionHandler : INotificationActionHandler
    {
        private readonly IReboot _reboot;

        public RestartActionHandler(IReboot reboot)
        {
            _reboot = reboot;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // A null action yields null, which does not equal the string, so the result is false.
            // The comparison is case-sensitive.
            return action?.Command == "restart_computer";
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // The trigger and the action are ignored here; the decision is made only in CanHandle.
            _reboot.Reboot();
        }
    }
}
