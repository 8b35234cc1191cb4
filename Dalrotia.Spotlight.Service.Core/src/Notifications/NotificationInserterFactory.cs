/*
 * Returns a new DefaultNotificationInserter on every call, whatever the trigger.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationInserterFactory))]
    internal sealed class NotificationInserterFactory : INotificationInserterFactory
    {
        public INotificationInserter Create(Trigger trigger)
        {
            return new DefaultNotificationInserter();
        }
    }
}
