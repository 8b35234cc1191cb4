/*
 * Declares creation of a configuration builder for a given trigger.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications.Config
{
    public interface IConfigurationBuilderFactory
    {
        IConfigurationBuilder Create(Trigger trigger);
    }
}
