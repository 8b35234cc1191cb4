/*
 * Picks the IFirewall the service runs on: a debug override can force a FakeFirewall, and
 * otherwise endpoint protection support decides between a composite firewall and the Windows
 * firewall.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Development;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Common
{
    internal sealed class FirewallFactory
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IFactory<ICompositeFirewall> _compositeFirewallFactory;
        private readonly IWindowsFirewall _windowsFirewall;
        private readonly IDebugOverrides _debugOverrides;
        public FirewallFactory(IEndpointProtectionInfo endpointProtectionInfo, IWindowsFirewall windowsFirewall,
            IFactory<ICompositeFirewall> compositeFirewallFactory, IDebugOverrides debugOverrides)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _windowsFirewall = windowsFirewall;
            _compositeFirewallFactory = compositeFirewallFactory;
            _debugOverrides = debugOverrides;
        }

        [ExportEx]
        public IFirewall Create()
        {
            Maybe<bool> value = _debugOverrides.Get<bool>("FakeFirewallStorage");

            // The predicate returns the stored flag itself, so only an override that is present
            // and set to true selects the fake; a missing or false override falls through.
            if (value.HasValue(val => val))
            {
                return new FakeFirewall();
            }

            // When supported, _compositeFirewallFactory.Create is called on every Create call;
            // otherwise the same injected Windows firewall instance is handed back each time.
            return _endpointProtectionInfo.IsFirewallSupported ? _compositeFirewallFactory.Create() : _windowsFirewall;
        }
    }
}
