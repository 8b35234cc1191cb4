/*
 * Stores IP network settings by network id; Get returns an empty Maybe when nothing is stored.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications
{
    internal interface IIpNetworkSettingsStorage
    {
        void Upsert(IpNetworkSettings networkSettings);

        Maybe<IpNetworkSettings> Get(Guid networkId);
    }
}
