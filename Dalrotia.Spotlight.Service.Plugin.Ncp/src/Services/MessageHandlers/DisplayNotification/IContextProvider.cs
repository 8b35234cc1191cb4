/*
 * Declares how a display notification message yields its DisplayContext.
 */
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    internal interface IContextProvider
    {
        DisplayContext GetDisplayContext(DisplayNotificationMessage message);
    }
}
