/*
 * Declares a check, per message and display context, of whether a notification is skipped.
 */
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    internal interface IFilter
    {
        bool ShouldBeSkipped(DisplayNotificationMessage message,
            DisplayContext displayContext);
    }
}
