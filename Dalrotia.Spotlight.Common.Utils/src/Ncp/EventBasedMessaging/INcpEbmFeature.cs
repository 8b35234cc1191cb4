/*
 * Exposes an event name alongside a method reporting whether it is enabled.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    public interface INcpEbmFeature
    {
        string EventName { get; }

        bool IsEnabled();
    }
}
