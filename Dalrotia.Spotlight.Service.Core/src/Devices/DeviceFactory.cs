/*
 * Builds the Device record that describes this machine from eight injected information sources.
 * Create assembles a full record on its first call and keeps it in a field. Every call, including
 * the first, clones that record and overwrites eight Others fields with freshly read basic data.
 * Values read only on the first call, such as language, country and OS version, therefore stay as
 * first read for the life of the instance.
 */
using DryIocAttributes;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using Dalrotia.Spotlight.Service.Core.Devices.Hardware;
using Dalrotia.Spotlight.Service.Core.Language;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    /// <summary>
    /// ExportEx registers this class with the DryIoc container as the IDeviceFactory
    /// implementation.
    /// </summary>
    [ExportEx(typeof(IDeviceFactory))]
    public class DeviceFactory : IDeviceFactory
    {
        private readonly IDeviceInformation _deviceInformation;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ILanguage _language;
        private readonly IWindowsInfo _windowsInfo;
        private readonly IEnvironment _environment;
        private readonly IOthersDataFactory _othersData;
        private readonly IDownloadSource _downloadSource;
        private readonly ICountryInfoProvider _countryInfoProvider;

        /// <summary>
        /// Null until the first Create call, then the cached record that every later call clones.
        /// </summary>
        private Device _deviceData;

        public DeviceFactory(IHardwareInfo hardwareInfo,
                            IDeviceInformation deviceInformation,
                            ILanguage language,
                            IWindowsInfo windowsInfo,
                            IEnvironment environment,
                            IOthersDataFactory othersData,
                            IDownloadSource downloadSource,
                            ICountryInfoProvider countryInfoProvider)
        {
            _hardwareInfo = hardwareInfo;
            _deviceInformation = deviceInformation;
            _language = language;
            _windowsInfo = windowsInfo;
            _environment = environment;
            _othersData = othersData;
            _downloadSource = downloadSource;
            _countryInfoProvider = countryInfoProvider;
        }

        /// <summary>
        /// Static fields are gathered once and cached; each call returns a clone with the
        /// fast-changing Others data refreshed.
        /// </summary>
        public Device Create()
        {
            // Only the first call takes this branch, so later changes to device name, language or
            // OS version are not picked up by this instance.
            if (_deviceData == null)
            {
                // When the country feed holds no value, ValueOrDefault leaves Country at its
                // default, and a null DeviceType leaves Type null instead of throwing. Others
                // comes from CreateUpdateData only here.
                _deviceData = new Device
                {
                    Name = _deviceInformation.DeviceName,
                    HardwareId = _deviceInformation.DeviceId,
                    AgentLanguage = _language.GetProductCulture().GetShortLanguageForBackend(),
                    AgentVersion = ProductDefinitions.Version,
                    DownloadSource = _downloadSource.Value,
                    Os = "windows",
                    OsVersion = _environment.OsVersion.Version.ToString(),
                    OsType = _windowsInfo.OsType.ToString().ToLowerInvariant(),
                    Country = _countryInfoProvider.CurrentCountryInfoFeed.Value.Select(ci => ci.Region.TwoLetterISORegionName).ValueOrDefault(),
                    Type = _deviceInformation.DeviceType?.ToLowerInvariant(),
                    Brand = _hardwareInfo.Motherboard.Manufacturer,
                    Model = _hardwareInfo.Motherboard.Product,
                    Others = _othersData.CreateUpdateData()
                };

                // Others carries a copy of OsType so it is sent within the nested data as well.
                _deviceData.Others.OsType = _deviceData.OsType;
            }

            // Cloned so the per-call updates below never change the cached record.
            var deviceData = (Device)_deviceData.Clone();

            // CreateBasicData runs on every call, but only the eight fields copied below are
            // refreshed. Every other Others field keeps the value from the first call's
            // CreateUpdateData.
            var basicOthersData = _othersData.CreateBasicData();
            deviceData.Others.ScreenResolution = basicOthersData.ScreenResolution;
            deviceData.Others.MacAddresses = basicOthersData.MacAddresses;
            deviceData.Others.Ucrt = basicOthersData.Ucrt;
            deviceData.Others.ExperimentId = basicOthersData.ExperimentId;
            deviceData.Others.ExperimentGroup = basicOthersData.ExperimentGroup;
            deviceData.Others.Sha2Support = basicOthersData.Sha2Support;
            deviceData.Others.NcpEnabled = basicOthersData.NcpEnabled;
            deviceData.Others.Browsers = basicOthersData.Browsers;

            return deviceData;
        }
    }
}
