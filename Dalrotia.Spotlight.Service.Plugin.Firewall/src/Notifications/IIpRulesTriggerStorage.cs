/*
 * Cancels the pending IP rule triggers of one network, given its Guid.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    public interface IIpRulesTriggerStorage
    {
        void CancelPendingTriggers(Guid networkId);
    }
}
