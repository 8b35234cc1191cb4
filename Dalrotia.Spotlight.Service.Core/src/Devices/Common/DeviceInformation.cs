using System;
using System.Globalization;
using Dalrotia.Spotlight.Service.Core.Devices.Hardware;
using Dalrotia.Spotlight.Service.Core.Language;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices.Common
{
    /// <summary>
    /// The device as the backend knows it: the generated machine and telemetry ids, the hardware
    /// kind, the computer name and the product's culture.
    /// </summary>
    [ExportEx(typeof(IDeviceInformation))]
    public class DeviceInformation : IDeviceInformation
    {
        private readonly IGeneratedDeviceInfo _generatedDeviceInfo;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ILanguage _language;

        public DeviceInformation(IGeneratedDeviceInfo generatedDeviceInfo, IHardwareInfo hardwareInfo, ILanguage language)
        {
            _generatedDeviceInfo = generatedDeviceInfo;
            _hardwareInfo = hardwareInfo;
            _language = language;
        }

        public string DeviceId => _generatedDeviceInfo.GetMachineId();

        public string TelemetryId => _generatedDeviceInfo.GetTelemetryId();

        public string DeviceType => _hardwareInfo.DeviceType;

        public string DeviceName => Environment.MachineName;

        public CultureInfo Culture => _language.GetProductCulture();
    }
}
