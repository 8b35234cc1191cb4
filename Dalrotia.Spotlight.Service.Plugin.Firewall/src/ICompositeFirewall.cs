/*
 * A disposable IFirewall that raises ProviderChanged with a provider type and can be told to
 * update its active firewall.
 */
using System;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    internal interface ICompositeFirewall : IFirewall, IDisposable
    {
        event EventHandler<FirewallProviderType> ProviderChanged;

        void UpdateActiveFirewall();
    }
}
