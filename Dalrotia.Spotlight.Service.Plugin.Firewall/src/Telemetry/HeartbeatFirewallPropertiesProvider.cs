/*
 * Adds a "firewall_thirdparty" telemetry value to the heartbeat, naming a third-party firewall
 * when the injected firewall's provider type is Unknown.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatFirewallPropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly IFirewall _firewall;

        public HeartbeatFirewallPropertiesProvider(IFirewall firewall)
        {
            _firewall = firewall;
        }

        /// <summary>
        /// A lazy iterator: the null check runs on enumeration, and a null firewall yields no
        /// properties at all.
        /// </summary>
        public IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> GetProperties()
        {
            if (_firewall == null)
            {
                yield break;
            }

            yield return new System.Collections.Generic.KeyValuePair<string, object>("firewall_thirdparty", GetThirdParty());
        }

        private string GetThirdParty()
        {
            // A known provider type means no third-party product is reported. Unknown, which
            // WindowsFirewall reports when other firewall products are registered, yields that
            // firewall's Name, or "unknown" if the name is null or empty.
            if (_firewall.ProviderType != FirewallProviderType.Unknown)
            {
                return "none";
            }

            var firewallName = _firewall.Name;

            return !string.IsNullOrEmpty(firewallName) ? firewallName : "unknown";
        }
    }
}
