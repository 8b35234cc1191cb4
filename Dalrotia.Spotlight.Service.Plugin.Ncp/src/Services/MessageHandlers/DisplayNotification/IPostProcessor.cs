/*
 * Declares a step that receives a display notification message after handling.
 */
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    internal interface IPostProcessor
    {
        void ProcessHandledMessage(DisplayNotificationMessage notificationMessage);
    }
}
