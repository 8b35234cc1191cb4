/*
 * Contract for answering one alert API message with a response, used by the client callback.
 */
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    internal interface IAlertApiHandler
    {
        MessageBase Handle(AlertApiMessage message);
    }
}
