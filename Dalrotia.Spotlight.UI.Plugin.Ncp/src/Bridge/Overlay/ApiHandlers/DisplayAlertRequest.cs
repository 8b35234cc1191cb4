/*
 * Immutable width and height published when an alert asks to be displayed, stored without range
 * checks.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    internal sealed class DisplayAlertRequest
    {
        public DisplayAlertRequest(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }
}
