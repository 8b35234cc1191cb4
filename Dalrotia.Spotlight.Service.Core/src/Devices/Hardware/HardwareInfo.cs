using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Dalrotia.Acp.Resources.ConnectServices;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    /// <summary>
    /// Reads the machine's hardware from WMI. Each class is queried on first use and kept, since
    /// the hardware does not change while the service runs.
    /// </summary>
    [ExportEx(typeof(IHardwareInfo))]
    public class HardwareInfo : IHardwareInfo
    {
        private readonly Lazy<IProcessor> _processor;
        private readonly Lazy<IMotherboard> _motherboard;
        private readonly Lazy<IPrimaryNetworkInterface> _primaryNetworkInterface;

        public HardwareInfo(IMacAddressProvider macAddressProvider)
        {
            _processor = new Lazy<IProcessor>(() => new WmiProcessor(Query("Win32_Processor").FirstOrDefault()));
            _motherboard = new Lazy<IMotherboard>(() => new WmiMotherboard(Query("Win32_BaseBoard").FirstOrDefault()));
            _primaryNetworkInterface = new Lazy<IPrimaryNetworkInterface>(() =>
                new NetworkInterfaceAddress(macAddressProvider.GetMacAddresses().FirstOrDefault()?.ToString()));
        }

        /// <summary>
        /// A machine with a battery is reported as a laptop, any other as a desktop.
        /// </summary>
        public string DeviceType => NumberOfBatteries > 0 ? "Laptop" : "Desktop";

        public int NumberOfBatteries => Query("Win32_Battery").Count();

        public string PrimaryScreenResolution =>
            Query("Win32_VideoController")
                .Where(controller => controller["CurrentHorizontalResolution"] != null)
                .Select(controller => $"{controller["CurrentHorizontalResolution"]}x{controller["CurrentVerticalResolution"]}")
                .FirstOrDefault();

        public string TotalMemory => Read("Win32_ComputerSystem", "TotalPhysicalMemory");

        public string MemoryFrequency => Read("Win32_PhysicalMemory", "Speed");

        public IEnumerable<HardDiskInfo> HardDisksInfo => Query("Win32_DiskDrive").Select(_ => new HardDiskInfo()).ToList();

        public IEnumerable<PartitionInfo> Partitions => Query("Win32_DiskPartition").Select(_ => new PartitionInfo()).ToList();

        public IEnumerable<GraphicCardInfo> GraphicCards => Query("Win32_VideoController").Select(_ => new GraphicCardInfo()).ToList();

        public IProcessor Processor => _processor.Value;

        public IMotherboard Motherboard => _motherboard.Value;

        public IPrimaryNetworkInterface PrimaryNetworkInterface => _primaryNetworkInterface.Value;

        private static string Read(string wmiClass, string property) =>
            Query(wmiClass).Select(item => item[property]?.ToString()).FirstOrDefault();

        private static IEnumerable<ManagementBaseObject> Query(string wmiClass)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT * FROM {wmiClass}"))
            {
                return searcher.Get().Cast<ManagementBaseObject>().ToList();
            }
        }

        private static string Value(ManagementBaseObject item, string property) => item?[property]?.ToString();

        private sealed class WmiProcessor : IProcessor
        {
            public WmiProcessor(ManagementBaseObject item)
            {
                Id = Value(item, "ProcessorId");
                Name = Value(item, "Name");
                NumberOfCores = Value(item, "NumberOfCores");
                Manufacturer = Value(item, "Manufacturer");
                MaxClockSpeed = Value(item, "MaxClockSpeed");
            }

            public string Id { get; }

            public string Name { get; }

            public string NumberOfCores { get; }

            public string Manufacturer { get; }

            public string MaxClockSpeed { get; }
        }

        private sealed class WmiMotherboard : IMotherboard
        {
            public WmiMotherboard(ManagementBaseObject item)
            {
                Model = Value(item, "Model");
                Manufacturer = Value(item, "Manufacturer");
                Name = Value(item, "Name");
                Product = Value(item, "Product");
                SerialNumber = Value(item, "SerialNumber");
            }

            public string Model { get; }

            public string Manufacturer { get; }

            public string Name { get; }

            public string Product { get; }

            public string SerialNumber { get; }
        }

        private sealed class NetworkInterfaceAddress : IPrimaryNetworkInterface
        {
            public NetworkInterfaceAddress(string macAddress)
            {
                MacAddress = macAddress;
            }

            public string MacAddress { get; }
        }
    }
}
