/*
 * Reports whether the feature is enabled and exposes its event name.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    public interface IDeviceStartupFeature
    {
        bool IsEnabled();

        string EventName { get; }
    }
}
