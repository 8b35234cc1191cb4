/*
 * Declares creation of the INotificationInserter to use for a trigger.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface INotificationInserterFactory
    {
        INotificationInserter Create(Trigger trigger);
    }
}
