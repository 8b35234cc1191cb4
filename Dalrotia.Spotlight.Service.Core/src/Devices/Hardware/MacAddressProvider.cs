using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    /// <summary>
    /// The addresses of the network interfaces that are up, loopback and tunnel interfaces left
    /// out.
    /// </summary>
    [ExportEx(typeof(IMacAddressProvider))]
    public class MacAddressProvider : IMacAddressProvider
    {
        public IEnumerable<PhysicalAddress> GetMacAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up
                                           && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                           && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(networkInterface => networkInterface.GetPhysicalAddress())
                .Where(address => address.GetAddressBytes().Length > 0)
                .ToList();
        }
    }
}
