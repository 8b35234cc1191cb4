/*
 * A single method reporting whether the daily event feature is enabled.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    public interface IDailyEventFeature
    {
        bool IsEnabled();
    }
}
