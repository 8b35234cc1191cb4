/*
 * Supplies heartbeat telemetry with two crypto properties taken from the miner service host:
 * whether mining is supported, and a three-state on value.
 */
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Plugin.Crypto.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatCryptoPropertiesProvider : IHeartbeatPropertiesProvider, IPropertiesProvider
    {
        private readonly ICryptoMinerServiceHost _cryptoMinerService;

        public HeartbeatCryptoPropertiesProvider(ICryptoMinerServiceHost cryptoMinerService)
        {
            _cryptoMinerService = cryptoMinerService;
        }

        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // With no miner service, the heartbeat carries no crypto properties at all.
            if (_cryptoMinerService == null)
                yield break;

            yield return Property("dalrotia_crypto_supported", _cryptoMinerService.IsSupported().Data);
            // IsEnabled is only consulted when the machine is registered, so an unregistered
            // machine reports "not registered" whatever its enabled state.
            yield return Property("dalrotia_crypto_on", _cryptoMinerService.IsRegistered().Data ? (_cryptoMinerService.IsEnabled().Data ? "enabled" : "disabled") : "not registered");
        }

        /// <summary>
        /// Pairs a property name with its value as a key-value entry, the form that GetProperties
        /// yields.
        /// </summary>
        private static KeyValuePair<string, object> Property(string name, object value) => 
            new KeyValuePair<string, object>(name, value);
    }
}
