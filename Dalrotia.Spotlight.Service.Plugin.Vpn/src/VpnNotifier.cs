using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    /// <summary>
    /// Picks how a given trigger is published.
    /// </summary>
    interface IVpnNotificationStrategyFactory
    {
        IVpnNotificationStrategy Create(Trigger trigger);
    }

    interface IVpnNotificationStrategy
    {
        string Name { get; }

        void Publish(Trigger trigger);
    }

    /// <summary>
    /// Publishes through the messaging service as a product event.
    /// </summary>
    interface IVpnNcpNotificationStrategy : IVpnNotificationStrategy
    {
    }

    /// <summary>
    /// Publishes as an in-product message.
    /// </summary>
    interface IVpnIpmNotificationStrategy : IVpnNotificationStrategy
    {
    }

    /// <summary>
    /// An empty result means the trigger is dropped and not published.
    /// </summary>
    interface IVpnNotificationFilter
    {
        Maybe<Trigger> Filter(Trigger trigger);
    }
}
