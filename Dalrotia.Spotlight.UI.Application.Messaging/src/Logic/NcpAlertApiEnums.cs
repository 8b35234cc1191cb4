/*
 * Holds a nested Position enum listing five alert placements: the four screen corners and the
 * center.
 */
namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    public static class NcpAlertApiEnums
    {
        public enum Position
        {
            TopLeft,
            TopRight,
            Center,
            BottomRight,
            BottomLeft
        }
    }
}
