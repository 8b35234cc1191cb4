/*
 * Maps SDK port records into PortDetails by copying LocalPort and casting Proto and TcpBits to the
 * firewall's port types; the result is built eagerly into a new list.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.IpRuleDetails;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Extensions
{
    public static class PortDataCollectionExtensions
    {
        public static List<PortDetails> ToPortDetails(this IEnumerable<PortData> portsData)
            => portsData.Select(port => new PortDetails(port.LocalPort, (PortType)port.Proto, (PortFlags?)port.TcpBits)).ToList();
    }
}
