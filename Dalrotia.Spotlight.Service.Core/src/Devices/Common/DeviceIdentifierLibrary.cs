using Dalrotia.Spotlight.Service.Core.Devices.Hardware;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    /// <summary>
    /// Stands in for the device identification library: each id is the SHA-256 of hardware
    /// values, so it stays the same on one machine and differs between machines.
    /// </summary>
    [ExportEx(typeof(IDeviceIdentifierLibrary))]
    internal sealed class DeviceIdentifierLibrary : IDeviceIdentifierLibrary
    {
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ISha256HashProvider _hashProvider;

        public DeviceIdentifierLibrary(IHardwareInfo hardwareInfo, ISha256HashProvider hashProvider)
        {
            _hardwareInfo = hardwareInfo;
            _hashProvider = hashProvider;
        }

        public string GetHwId() =>
            _hashProvider.ComputeHash($"{_hardwareInfo.Motherboard.SerialNumber}|{_hardwareInfo.Processor.Id}");

        public string GetFingerprint() =>
            _hashProvider.ComputeHash($"{GetHwId()}|{_hardwareInfo.PrimaryNetworkInterface.MacAddress}");

        public string GetEndpointId() =>
            _hashProvider.ComputeHash($"{GetFingerprint()}|{System.Environment.MachineName}");

        public void Dispose()
        {
        }
    }
}
