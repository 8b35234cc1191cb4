/*
 * Adds one device-section entry, masked_ip_address, to user activity payloads, taking the current
 * exposed IP address from the injected provider and turning it into its masked string form.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Ncp;
using DryIocAttributes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn.Ncp
{
    [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used by Dynamic module loader")]
    [ExportEx(typeof(IUserActivityPayloadProvider))]
    internal sealed class MaskedIpPayloadProvider : IUserActivityPayloadProvider
    {
        private readonly IExposedIpAddressProvider _exposedIpAddressProvider;

        public MaskedIpPayloadProvider(IExposedIpAddressProvider exposedIpAddressProvider)
        {
            _exposedIpAddressProvider = exposedIpAddressProvider;
        }

        /// <inheritdoc />
        public (PayloadSection, IReadOnlyDictionary<string, object>)
            GetProperties()
        {
            // The provider is queried on every call and nothing is cached; the key is always
            // written, and MatchOrDefault decides its value from whatever Get returns.
            return (PayloadSection.Device, new Dictionary<string, object>
            {
                ["masked_ip_address"] = _exposedIpAddressProvider.Get().MatchOrDefault(x => x.ToMaskedString())
            });
        }
    }
}
