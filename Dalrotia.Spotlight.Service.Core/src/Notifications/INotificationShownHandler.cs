/*
 * Declares handling of a shown message, with a flag to suppress telemetry.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationShownHandler
    {
        void Handle(InProductMessage message, bool suppressTelemetry);
    }
}
