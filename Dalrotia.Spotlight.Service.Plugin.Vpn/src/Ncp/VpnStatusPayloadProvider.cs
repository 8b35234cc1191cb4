/*
 * Adds one device-section entry, is_vpn_active, to user activity payloads, computed from the
 * injected connection status provider each time GetProperties is called.
 */
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using DryIocAttributes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Ncp
{
    [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used by Dynamic module loader")]
    [ExportEx(typeof(IUserActivityPayloadProvider))]
    internal sealed class VpnStatusPayloadProvider : IUserActivityPayloadProvider
    {
        private readonly IVpnConnectionStatusProvider _vpnConnectionStatusProvider;

        public VpnStatusPayloadProvider(IVpnConnectionStatusProvider vpnConnectionStatusProvider)
        {
            _vpnConnectionStatusProvider = vpnConnectionStatusProvider;
        }

        /// <inheritdoc />
        public (PayloadSection, IReadOnlyDictionary<string, object>)
            GetProperties()
        {
            // Only the Connected status counts as active; every other status value reports false.
            // The status is read fresh on each call, never cached here.
            var isConnected = _vpnConnectionStatusProvider.GetStatus() ==
                              VpnConnectionStatus.Connected;
            return (PayloadSection.Device, new Dictionary<string, object>
            {
                ["is_vpn_active"] = isConnected
            });
        }
    }
}
