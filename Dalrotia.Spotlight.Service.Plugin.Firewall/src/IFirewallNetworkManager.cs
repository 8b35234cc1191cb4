/*
 * Sets a network's category by its Guid and lists the connected networks, matching those two
 * IFirewall members.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    internal interface IFirewallNetworkManager
    {
        bool SetNetworkCategory(Guid networkId, NetworkCategory category);

        IReadOnlyCollection<Network> GetConnectedNetworks();
    }
}
