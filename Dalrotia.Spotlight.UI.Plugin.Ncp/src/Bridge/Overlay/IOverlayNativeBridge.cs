using Dalrotia.Oxygen.Ncp.Bridge;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay
{
    /// <summary>
    /// The native bridge the overlay page scripts call, built with the overlay's alert handler.
    /// </summary>
    public interface IOverlayNativeBridge : INativeBridge
    {
    }
}
