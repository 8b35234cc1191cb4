/*
 * Declares lookup of the notification Configuration for a trigger.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    public interface IConfigurationProvider
    {
        Configuration GetConfiguration(Trigger trigger);
    }
}
