/*
 * Reports whether the inbox feature is enabled through a single method call.
 */
namespace Dalrotia.Spotlight.Common.Utils.Inbox
{
    public interface IInboxFeature
    {
        bool IsEnabled();
    }
}
