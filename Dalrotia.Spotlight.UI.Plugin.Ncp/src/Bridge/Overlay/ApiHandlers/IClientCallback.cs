using Dalrotia.Oxygen.Ncp;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    /// <summary>
    /// The product callback of the overlay's own alert handler: alert API requests are answered in
    /// this module, every other command goes to the service.
    /// </summary>
    internal interface IClientCallback : INcpProductCallback
    {
    }
}
