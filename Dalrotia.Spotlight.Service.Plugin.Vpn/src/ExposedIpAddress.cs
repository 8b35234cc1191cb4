/*
 * Wraps a parsed IPv4 address and renders it with the last octet hidden. TryCreate is the only way
 * to build one, so every instance holds a four-byte address.
 */
using System.Linq;
using System.Net;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public sealed class ExposedIpAddress : IExposedIpAddress
    {
        private ExposedIpAddress(IPAddress ipAddress)
        {
            IpAddress = ipAddress;
        }

        public IPAddress IpAddress { get; }

        public static Maybe<ExposedIpAddress> TryCreate(string ipString)
        {
            if (!IPAddress.TryParse(ipString, out var ipAddress))
            {
                return Maybe<ExposedIpAddress>.None;
            }

            // IPv6 addresses parse to 16 bytes and are rejected here, which is what lets
            // ToMaskedString assume four octets.
            if (ipAddress.GetAddressBytes().Length != 4)
            {
                return Maybe<ExposedIpAddress>.None;
            }

            return new ExposedIpAddress(ipAddress);
        }

        public string ToMaskedString() =>
            string.Join(".",
                IpAddress.GetAddressBytes()
                    .Take(3)
                    .Select(x => x.ToString())
                    .Concat(new[] { "***" }));
    }
}
