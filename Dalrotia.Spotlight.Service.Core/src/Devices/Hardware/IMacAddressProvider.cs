/*
 * Declares enumeration of the machine's MAC addresses as PhysicalAddress values.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    public interface IMacAddressProvider
    {
        IEnumerable<PhysicalAddress> GetMacAddresses();
    }
}
