using System.Linq;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Browser.BrowserData;
using Dalrotia.Spotlight.Service.Core.Devices.Hardware;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    /// <summary>
    /// The free-form details of the device record. Every value is read afresh on each call.
    /// </summary>
    [ExportEx(typeof(IOthersDataFactory))]
    public class OthersDataFactory : IOthersDataFactory
    {
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IMacAddressProvider _macAddressProvider;
        private readonly IUniversalCRuntimeDetector _universalCRuntimeDetector;
        private readonly IActiveExperiment _activeExperiment;
        private readonly ISha2Encryption _sha2Encryption;
        private readonly INcpStatus _ncpStatus;
        private readonly IInstalledBrowsers _installedBrowsers;
        private readonly IFileSystemBackend _fileSystem;

        public OthersDataFactory(IHardwareInfo hardwareInfo,
                                 IMacAddressProvider macAddressProvider,
                                 IUniversalCRuntimeDetector universalCRuntimeDetector,
                                 IActiveExperiment activeExperiment,
                                 ISha2Encryption sha2Encryption,
                                 INcpStatus ncpStatus,
                                 IInstalledBrowsers installedBrowsers,
                                 IFileSystemBackend fileSystem)
        {
            _hardwareInfo = hardwareInfo;
            _macAddressProvider = macAddressProvider;
            _universalCRuntimeDetector = universalCRuntimeDetector;
            _activeExperiment = activeExperiment;
            _sha2Encryption = sha2Encryption;
            _ncpStatus = ncpStatus;
            _installedBrowsers = installedBrowsers;
            _fileSystem = fileSystem;
        }

        public Device.OthersData CreateBasicData()
        {
            return new Device.OthersData
            {
                ScreenResolution = _hardwareInfo.PrimaryScreenResolution,
                MacAddresses = _macAddressProvider.GetMacAddresses().Select(address => address.ToString()).ToList(),
                Ucrt = _universalCRuntimeDetector.IsRuntimeInstalled().ToString().ToLowerInvariant(),
                ExperimentId = _activeExperiment.Id,
                ExperimentGroup = _activeExperiment.Group,
                Sha2Support = _sha2Encryption.IsSupported(),
                NcpEnabled = _ncpStatus.IsEnabled(),
                // Browsers whose executable tells no version information are left out.
                Browsers = _installedBrowsers.Select(browser => browser.GetBrowserData(_fileSystem))
                                             .Where(browserData => browserData != null)
                                             .Select(browserData => browserData.Name)
                                             .ToList()
            };
        }

        /// <summary>
        /// The device record holds no other details than the basic ones, so both start alike; the
        /// device factory adds the OS type.
        /// </summary>
        public Device.OthersData CreateUpdateData() => CreateBasicData();
    }
}
