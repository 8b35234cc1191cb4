/*
 * Declares a read-only hardware description. Most scalar values are strings, and only the battery
 * count is an int. Disks, partitions and graphic cards come as sequences of ConnectServices
 * resource types. Processor, motherboard and primary network interface are nested interfaces.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    public interface IHardwareInfo
    {
        string DeviceType { get; }

        int NumberOfBatteries { get; }

        string PrimaryScreenResolution { get; }

        string TotalMemory { get; }

        string MemoryFrequency { get; }

        IEnumerable<HardDiskInfo> HardDisksInfo { get; }

        IEnumerable<PartitionInfo> Partitions { get; }

        IEnumerable<GraphicCardInfo> GraphicCards { get; }

        IProcessor Processor { get; }

        IMotherboard Motherboard { get; }

        IPrimaryNetworkInterface PrimaryNetworkInterface { get; }
    }
}
